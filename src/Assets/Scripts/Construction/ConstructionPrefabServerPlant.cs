/*
 * After deployment, sets SerializeObject on every GameObjectSerializer of the deployed object.
 * This needs a non-null object, which DeployWithStructure gives only for Active placements.
 */
using UnityEngine;

public class ConstructionPrefabServerPlant : ConstructionPrefabServer
{
    protected override void PostDeploy(GameObject deployedObject)
    {
        var serializers = deployedObject.GetComponents<GameObjectSerializer>();
        for (int i = 0; i < serializers.Length; i++)
        {
            var serializer = serializers[i];
            serializer.SerializeObject = true;
        }
    }
}
