using uLink;

public class NestedNetworkViews : UnityEngine.MonoBehaviour
{
    public NetworkView[] Views;

    public void IV(NetworkViewID[] viewIds, NetworkMessageInfo info)
    {
        for (int i = 0; i < viewIds.Length; i++)
        {
            Views[i].SetViewID(viewIds[i], viewIds[i].owner);
        }
    }
}
