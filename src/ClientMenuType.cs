// The screens of the companion app's menu.
public enum ClientMenuType
{
    WELCOME,
    SERVER_LIST,
    TROUBLESHOOTING
}
