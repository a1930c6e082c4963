// Stand-in for Unity's Android permissions (UnityEngine.Android): off Android every permission counts as granted.
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string FineLocation = "android.permission.ACCESS_FINE_LOCATION";

        public static bool HasUserAuthorizedPermission(string permission) => true;

        public static void RequestUserPermission(string permission) { }
    }
}
