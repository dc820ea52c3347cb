/*
 * Three ways to find an IP address of this machine: the last IPv4 address bound to the host name,
 * the text a public web service returns, and the local address of a TCP connection made to port 80
 * of a fixed web host. The last way gives the address of the interface that actually carries
 * outgoing traffic, which can differ from the first on machines with several adapters.
 */
using System.Net;
using System.Net.Sockets;
namespace com.baidu.utilLibrary
{
    public class IpUtil
    {
        public static string getLocalIp()
        {
            IPHostEntry IpEntry;
            // "?" is returned unchanged when the host has no IPv4 address.
            string localIp = "?";
            IpEntry = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ipadress in IpEntry.AddressList)
            {
                // Only IPv4 addresses count, and the loop never stops early, so with several the
                // last one listed wins.
                if (ipadress.AddressFamily.ToString() == "InterNetwork")
                {
                    localIp = ipadress.ToString();
                }
            }
            return localIp;
        }
        public static string getPublicIp()
        {
            WebClient wc = new WebClient();
            string webIp = wc.DownloadString("http://myip.ozymo.com/");
            return webIp;
        }
        public static string getCurrentLocalIp()
        {
            string host = "www.baidu.com";
            int port = 80;
            Socket link = null;
            IPHostEntry hostInfo = null;
            hostInfo = Dns.GetHostEntry(host); 
            // Each resolved address is tried in turn; the first socket that connects is kept for
            // its local endpoint, and every failed one is closed.
            foreach (IPAddress address in hostInfo.AddressList) 
            {
                IPEndPoint endpoint = new IPEndPoint(address, port);
                Socket tempSocket = new Socket(endpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp); 
                try
                {
                    tempSocket.Connect(endpoint);
                }
                catch (SocketException)
                {
                    // An unreachable address falls through to the next one.
                }
                if (tempSocket.Connected) 
                {
                    link = tempSocket;
                    break;
                }
                tempSocket.Close();
            }
            // The local endpoint holds the address the system chose for this outgoing connection.
            EndPoint ContionedPoint = link.LocalEndPoint;
            IPAddress ip = ((IPEndPoint)ContionedPoint).Address;
            link.Close();
            return ip.ToString();
        }
    }
}
