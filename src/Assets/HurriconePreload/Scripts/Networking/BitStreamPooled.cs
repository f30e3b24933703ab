using BitStream = uLink.BitStream;

//A pooled bitstream. RPC arguments are written into Stream, and ArgsBuffer (which holds only Stream) is what gets passed to the network view,
//so a buffered RPC can be resent later exactly as it was first written.
public class BitStreamPooled {
    public BitStream Stream { get; private set; }
    public object[] ArgsBuffer { get; private set; }

    public bool FrameLease { get; set; }
    public int SourceId { get; set; }
    public bool IsWild { get; set; }

    private int _references;

    public BitStreamPooled() {
        Stream = new BitStream(false);
        ArgsBuffer = new object[] { Stream };
    }

    public void WriteArgs(object[] args) {
        if (args == null) {
            return;
        }
        for (var i = 0; i < args.Length; i++) {
            Stream.Write(args[i]);
        }
    }

    public void Clear() {
        Stream.Clear();
    }

    public void AddReference() {
        _references++;
    }

    public void RemoveReference() {
        _references--;
    }

    public bool HasReference() {
        return _references > 0;
    }
}
