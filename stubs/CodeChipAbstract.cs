// Stand-in for the host's base class of decode-chip plug-ins: the decode-table helpers that a chip
// plug-in calls. UpdateDecodeRamTable is a plain stand-in for the host's row-scan timing.
using ChipCommon.Enums;
using GalaSoft.MvvmLight;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object.ScanBoard;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nova.PDLayer.Plugins.ChipCommon.Abstracts
{
    public abstract class CodeChipAbstract : ViewModelBase
    {
        public abstract void InitParam(TransferState transferState);

        private static DecodeParamCBB DecodeParamCBB
        {
            get { return CommonConstValue.Instance.ReceiverCardInstance.ConstData.DecodeParamCBB; }
        }

        // Each tuple is (index, bit, value); the result is one hex digit a byte.
        protected string DecodeScanboardData(byte[] data, List<Tuple<int, int, int>> param)
        {
            foreach (var item in param)
            {
                int mask = 1 << item.Item2;
                data[item.Item1] = (byte)(item.Item3 != 0 ? data[item.Item1] | mask : data[item.Item1] & ~mask);
            }
            return string.Concat(data.Select(x => (x & 0x0F).ToString("X")));
        }

        // Each tuple is (start, end, times): the digits from start to end stand times times in a row.
        protected char[] ProcessArray(char[] table, List<Tuple<int, int, int>> param)
        {
            var result = new List<char>();
            for (int i = 0; i < table.Length; i++)
            {
                var range = param.Find(x => x.Item1 == i);
                if (range == null)
                {
                    result.Add(table[i]);
                    continue;
                }
                for (int n = 0; n < range.Item3; n++) result.AddRange(table.Skip(range.Item1).Take(range.Item2 - range.Item1 + 1));
                i = range.Item2;
            }
            return result.ToArray();
        }

        // Writes the hex digits of c, a and b, two to a byte, each table from a new byte.
        protected void CopyArrayMerge(char[] c, char[] a, char[] b, ref byte[] ramtable)
        {
            int index = 0;
            foreach (var table in new[] { c, a, b })
            {
                var digits = new string(table ?? new char[0]);
                if (digits.Length % 2 == 1) digits += "0";
                for (int i = 0; i < digits.Length && index < ramtable.Length; i += 2)
                {
                    ramtable[index++] = Convert.ToByte(digits.Substring(i, 2), 16);
                }
            }
        }

        // Addressing the package to a card is the host's work.
        protected T GetPackage<T>(T package)
        {
            return package;
        }

        protected void InitDecodeParam()
        {
            DecodeParamCBB.DecodeRamTableA = null;
            DecodeParamCBB.DecodeRamTableB = null;
            DecodeParamCBB.DecodeRamTableC = null;
        }

        protected void UpdateDecodeRamTable(int blankTime, int rowChangPointEnd, int rowCtrlEnd)
        {
            DecodeParamCBB.DecodeRamTableA = (blankTime.ToString("X4") + rowChangPointEnd.ToString("X4")).ToCharArray();
            DecodeParamCBB.DecodeRamTableB = rowCtrlEnd.ToString("X4").ToCharArray();
        }
    }
}
