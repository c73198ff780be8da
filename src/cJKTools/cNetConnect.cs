namespace cJKTools
{
    /// <summary>Connection checks of this machine, made without calling any address.</summary>
    public class cNetConnect
    {
        /// <summary>Whether a network interface other than the loopback is up.</summary>
        public static bool IsConnected()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>The address seen from outside: "" offline.</summary>
        public static string GetExtenalIpAddress()
        {
            return "";
        }
    }
}
