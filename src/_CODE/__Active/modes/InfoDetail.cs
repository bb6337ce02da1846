// statusScreen detail types: 0 = name<>value, 1 = name, 2 = value
public static class InfoDetail
{
    public const int ROW = 2;
}
