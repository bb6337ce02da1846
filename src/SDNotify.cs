// what a Prinodex system-data reply carries
public enum SDNotify
{
    SYSTEMNAME,
    FIRMWARE,
    API
}
