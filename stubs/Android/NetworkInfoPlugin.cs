// Stand-in for the NetworkInfoPlugin native plug-in: on Android it reports the active connection's
// type from the ConnectivityManager; here the type is read from this machine's network interfaces
// ("WIFI" for a wireless interface, "ETHERNET" for any other working one, "NONE" without one).
using System.Linq;
using System.Net.NetworkInformation;

public static class NetworkInfoPlugin
{
	public static string GetNetworkType()
	{
		var up = NetworkInterface.GetAllNetworkInterfaces()
			.Where(x => x.OperationalStatus == OperationalStatus.Up
			         && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
			.ToList();
		if (up.Count == 0) {
			return "NONE";
		}
		return up.Any(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) ? "WIFI" : "ETHERNET";
	}
}
