// Stand-in for the host's Nova.SILayer and PDLayer.Bin libraries: the two kinds of package in
// which the host writes data to a card.
namespace Nova.SILayer.HardwareWrapper
{
    public class PackageRequest
    {
        public int TagAddr { get; set; }
        public byte[] DataFour { get; set; }
        public int Offset { get; set; }
        public int SleepTime { get; set; }
    }
}

namespace PDLayer.Bin
{
    public class Block
    {
        public byte[] Data { get; set; }
        public int Address { get; set; }
        public int Sender { get; set; }
        public int Port { get; set; }
        public int Card { get; set; }
    }

    public static class SendPackage
    {
        public static Block GetBlock(byte[] data, int address, int sender, int port, int card)
        {
            return new Block() { Data = data, Address = address, Sender = sender, Port = port, Card = card };
        }
    }
}
