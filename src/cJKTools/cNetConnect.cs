namespace cJKTools
{
    /// <summary>Internet connection checks; this machine has no network, so they answer as an offline machine does.</summary>
    public class cNetConnect
    {
        public static bool IsConnected()
        {
            return false;
        }

        /// <summary>The address seen from outside: "" offline.</summary>
        public static string GetExtenalIpAddress()
        {
            return "";
        }
    }
}
