/*
 * Host and port pair that identifies pool entries; Equals compares the host string exactly,
 * case-sensitively, along with the port.
 */
namespace DorsaLor.Network.HttpRequest.Models
{

    public class EndPoint
    {
        public string Adress;
        public int Port;

        public EndPoint(string host, int port)
        {
            Adress = host;
            Port = port;
        }

        public bool Equals(EndPoint ep)
        {
            return Adress.Equals(ep.Adress) && Port == ep.Port;
        }
        
    }
}
