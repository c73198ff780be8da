namespace cJKTools
{
    using System.Linq;
    using System.Net.NetworkInformation;

    /// <summary>Facts about this computer.</summary>
    public class UserComputer
    {
        /// <summary>The physical address of the first network card (working ones first) that has one, as "02-FC-00-00-00-01"; "" without one.</summary>
        public static string GetMacAddress()
        {
            try
            {
                byte[] b = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .OrderBy(n => n.OperationalStatus != OperationalStatus.Up)
                    .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                    .FirstOrDefault(a => a.Length > 0 && a.Any(x => x != 0));
                return b == null ? "" : string.Join("-", b.Select(x => x.ToString("X2")));
            }
            catch
            {
                return "";
            }
        }
    }
}
