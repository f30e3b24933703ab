/// <summary>
/// Bundles an RPC name, its reliability flag and its pooled argument stream.
/// </summary>
public struct BufferedRPCConfig
{
    public string RPCName;
    public bool IsReliable;
    public BitStreamPooled Stream;
}
