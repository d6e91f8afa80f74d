// The host's part: loads the DP32019ND plug-in by its ChipPlugin attribute and calls it as the
// display-control host does, printing what comes back.
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Params;
using LangStrResource;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The host finds the plug-in class by its attribute's chip name.
            var type = Assembly.Load("DecodeChip_DP32019ND").GetTypes().First(x => x.GetCustomAttribute<ChipPluginAttribute>()?.ChipName == "DP32019ND");
            // Activator needs a public parameterless constructor. The cast to the base class gives
            // typed access to InitParam.
            var chip = (CodeChipAbstract)Activator.CreateInstance(type);
            // The selection and list properties are not members of the base class, so dynamic
            // resolves them at run time, and a misspelt name fails only when that line runs.
            dynamic view = chip;
            Console.WriteLine("Chip: " + type.GetCustomAttribute<ChipPluginAttribute>().ChipName);

            // Manual set-up.
            chip.InitParam(TransferState.Manual);
            // The lists exist only after InitParam, which is why printing comes after the set-up
            // call.
            PrintList("Blank voltages", view.BlankVoltage_ItemSourse);
            PrintList("Blanking modes", view.EliminationMode_ItemSourse);
            PrintSelections(view);

            // The plug-in takes the item of its own list that has the key, as a list box's selection.
            view.BlankVoltage = new KeyAndValue() { Key = int.Parse(args[0]) };
            view.EliminationMode = new KeyAndValue() { Key = int.Parse(args[1]) };
            PrintSelections(view);

            // Packages for the card.
            var requests = ((ICommunication2)chip).GetPackages<PackageRequest>();
            var blocks = ((ICommunication2)chip).GetPackages<Block>();
            // GetPackages can return null, for example on a chip set up only in Smart mode. Only
            // the first item of each list is printed.
            if (requests == null || blocks == null) Console.WriteLine("Packages: null");
            else
            {
                Console.WriteLine("PackageRequest: TagAddr 0x{0:X2}, Offset 0x{1:X3}, DataFour {2}", requests[0].TagAddr, requests[0].Offset, Convert.ToHexString(requests[0].DataFour));
                Console.WriteLine("Block: address 0x{0:X8}, data {1}", blocks[0].Address, Convert.ToHexString(blocks[0].Data));
            }
            // This is the singleton the plug-in writes to. Printing after GetPackages shows the
            // packed byte; for voltage 4 and mode 1 that byte is 0x0C.
            var card = CommonConstValue.Instance.ReceiverCardInstance;
            Console.WriteLine("CbbPublcDecodeParam: 0x{0:X2}", card.ConstData.DecodeParam.CbbPublcDecodeParam);

            // Decode RAM table.
            PrintDecode(((IDecodeCbbInterface)chip).GetDecodeRamTable(new byte[32]), card);

            // next marks where the optional flags start. --read is recognised only right after the
            // two keys and --smart only after that, so a --read placed after --smart is ignored.
            int next = 2;
            if (args.Length > next && args[next] == "--read")
            {
                // Read-back of the card's 0x200-byte area.
                var readParam = new CabinetConvertHelper.RecviverCardReadParam() { Address200Data = File.ReadAllBytes(args[next + 1]) };
                ((IConvertChipReadDataFromScanBoard)chip).AnalysisChipRelatedData(readParam, ref card);
                Console.WriteLine("Read back:");
                PrintSelections(view);
                next += 2;
            }
            if (args.Length > next && args[next] == "--smart")
            {
                // Smart set-up from the row-scan timing.
                card.ConstData.DecodeParamCBB.BlankTime = int.Parse(args[next + 1]);
                card.ConstData.DecodeParamCBB.RowChangPointEndLabCbb = int.Parse(args[next + 2]);
                card.ConstData.DecodeParamCBB.RowCtrlEnd = int.Parse(args[next + 3]);
                chip.InitParam(TransferState.Smart);
                var bytes = ((IDecodeCbbInterface)chip).GetDecodeRamTable(new byte[32], true);
                // The selection can be null, so the name is read with `?.`.
                Console.WriteLine("Smart mode: " + view.EliminationMode?.DispalyName);
                // new string gives an empty string for a null table.
                Console.WriteLine("Table A: " + new string(card.ConstData.DecodeParamCBB.DecodeRamTableA));
                Console.WriteLine("Table B: " + new string(card.ConstData.DecodeParamCBB.DecodeRamTableB));
                PrintDecode(bytes, card);
            }

            // Language switch.
            ModeBase.LangStrs["chipF_NormalModeStr"] = "Normal mode";
            ModeBase.LangStrs["Cabinet_OpenRoadDisplayEnhancedMode"] = "Open-circuit display enhanced mode";
            ConstValue.OnSwitchLanguage();
            PrintList("Blanking modes (English)", view.EliminationMode_ItemSourse);
            Console.WriteLine("Mode: " + view.EliminationMode?.DispalyName);
        }

        private static void PrintList(string title, IEnumerable<KeyAndValue> items)
        {
            Console.WriteLine(title + ": " + string.Join(", ", items.Select(x => x.Key + "=" + x.DispalyName)));
        }

        private static void PrintSelections(dynamic view)
        {
            // The dynamic values are converted to KeyAndValue here. A null selection stays null
            // and is printed as none.
            KeyAndValue voltage = view.BlankVoltage, mode = view.EliminationMode;
            Console.WriteLine("Selected: voltage {0}, mode {1}", voltage?.DispalyName ?? "none", mode?.DispalyName ?? "none");
        }

        private static void PrintDecode(byte[] bytes, ReceiverCard card)
        {
            var cbb = card.ConstData.DecodeParamCBB;
            Console.WriteLine("Table C: " + new string(cbb.DecodeRamTableC));
            Console.WriteLine("ScanSwitchBaseAddr {0}, FirstScanSwitchBaseAddr {1}", cbb.ScanSwitchBaseAddr, cbb.FirstScanSwitchBaseAddr);
            Console.WriteLine("RAM table: " + Convert.ToHexString(bytes));
        }
    }
}
