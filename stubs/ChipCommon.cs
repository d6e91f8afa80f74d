// Stand-in for the host's ChipCommon library: the plug-in attribute by which the host finds a chip,
// the set-up states, the list item and the interfaces through which the host calls a chip plug-in.
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using System;
using System.Collections.Generic;

namespace ChipCommon.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ChipPluginAttribute : Attribute
    {
        public ChipPluginAttribute(string chipName, string chipType, bool isDefault, string version, string description)
        {
            ChipName = chipName;
        }

        public string ChipName { get; }
    }
}

namespace ChipCommon.Enums
{
    public enum TransferState
    {
        Manual,
        Smart
    }
}

namespace ChipCommon.Model
{
    public class KeyAndValue
    {
        public int Key { get; set; }
        public int Value { get; set; }
        public string DispalyName { get; set; }
    }
}

namespace ChipCommon.Interfaces
{
    public interface ICommunication2
    {
        List<TSource> GetPackages<TSource>();
    }

    public interface IConvertChipReadDataFromScanBoard
    {
        void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card);
    }

    public interface IDecodeCbbInterface
    {
        byte[] GetDecodeRamTable(byte[] ramtable = default(byte[]), bool issmart = false);
    }
}
