/*
 * Generates a serialization shell string, configured through setters for class aliases, ignored
 * types, ignored method names and interface inheritance.
 */
using System.Collections.Generic;

public interface ISerializationStripper
{
	string GenerateSerializationShell();

	void SetClassAliases(Dictionary<string, string> classAliases);

	void SetIgnoredTypes(List<string> ignoredTypes);

	void SetIgnoreInterfaceInheritance(bool p);

	void SetIgnoredMethodNames(List<string> _ignoredMethodNames);
}
