public enum Layers
{
    Stone = 21
}
