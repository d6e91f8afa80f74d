// Stand-in for the host's Nova.DMLayer library: the receiver card that the host holds as a
// singleton, its decode parameters, and the data read back from the card.
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;

namespace Nova.DMLayer.Common.Data
{
    public class CommonConstValue
    {
        public static CommonConstValue Instance { get; } = new CommonConstValue();

        public ReceiverCard ReceiverCardInstance { get; } = new ReceiverCard();
    }
}

namespace Nova.DMLayer.Object
{
    public class ReceiverCard
    {
        public ConstData ConstData { get; } = new ConstData();
    }
}

namespace Nova.DMLayer.Object.ScanBoard
{
    public class ConstData
    {
        public DecodeParam DecodeParam { get; } = new DecodeParam();
        public DecodeParamCBB DecodeParamCBB { get; } = new DecodeParamCBB();
    }

    public class DecodeParam
    {
        public byte CbbPublcDecodeParam { get; set; }
    }

    public class DecodeParamCBB
    {
        public int BlankTime { get; set; }
        public int RowChangPointEndLabCbb { get; set; }
        public int RowCtrlEnd { get; set; }
        public int TimingConfigMode { get; set; }
        public int DecodeParallel { get; set; }
        public char[] DecodeRamTableA { get; set; }
        public char[] DecodeRamTableB { get; set; }
        public char[] DecodeRamTableC { get; set; }
        public uint ScanSwitchBaseAddr { get; set; }
        public uint FirstScanSwitchBaseAddr { get; set; }
    }
}

namespace Nova.DMLayer.Object.Cabinet
{
    public class CabinetConvertHelper
    {
        public class RecviverCardReadParam
        {
            public byte[] Address200Data { get; set; }
        }
    }
}
