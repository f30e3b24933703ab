/*
 * Returns its object to the pool once Time.time passes TimeToDestroy while DestroyAfterTime is
 * set. Clearing the flag makes the return happen once per arming.
 */
using UnityEngine;

public class PooledAudioSource : MonoBehaviour
{
    public bool DestroyAfterTime;
    public float TimeToDestroy;

    public void Update()
    {
        if (!DestroyAfterTime)
        {
            return;
        }

        if (Time.time > TimeToDestroy)
        {
            gameObject.SetActive(false);
            Singleton<GameObjectPool>.Instance.ReturnObject(gameObject, EPooledObjectType.PooledAudioSource);
            DestroyAfterTime = false;
        }
           
    }
}
