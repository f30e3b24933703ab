/*
 * Builds objects from type-name strings by reflection, and turns types back into such strings.
 * GetBinding writes the assembly-qualified name, which CreateInstance and ReadType resolve again.
 * ItemSerializer uses this pair to send an item's concrete class across the network.
 */
using System;
using uLink;

public static class InstanceFactory
{
    public static T CreateInstance<T>(string binding) where T : class
    {
        // Each failure throws a plain Exception: a blank name, a name that does not resolve, an
        // abstract type, or a type not assignable to T.
        if (string.IsNullOrEmpty(binding))
        {
            throw new Exception("Instance Factory failed to create type, binding is blank");
        }
        
        // Type.GetType needs an assembly-qualified name for types outside the calling assembly and
        // mscorlib. GetBinding produces that form.
        var bindingType = Type.GetType(binding);

        if (bindingType == null)
        {
            throw new Exception("Instance Factory failed to create type: " + binding);
        }

        if (bindingType.IsAbstract || !typeof(T).IsAssignableFrom(bindingType))
        {
            throw new Exception("Instance Factory failed to create type: " + binding);
        }
        // Activator.CreateInstance(Type) uses the public parameterless constructor. A bound type
        // without one throws here.
        var newInstance = Activator.CreateInstance(bindingType) as T;

        if (newInstance == null)
        {
            throw new Exception("Instance Factory failed to create type: " + binding);
        }

        return newInstance;
    }

    public static string GetBinding(Type bindingType)
    {
        // Gives the string form that CreateInstance and ReadType can resolve back to the same
        // type.
        return bindingType.AssemblyQualifiedName;
    }

    public static Type ReadType(string value)
    {
        return Type.GetType(value);
    }

    public static BitStream GetBitStream()
    {
        return new BitStream(false);
    }
}
