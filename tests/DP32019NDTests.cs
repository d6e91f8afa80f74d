/*
 * Runs xUnit tests on DP32019ND through its public properties and the host interfaces it
 * implements. Each test sets the chip up by hand or through the Manual helper, then checks one
 * path: building and selecting list items, Smart set-up, the language switch, the outgoing
 * packages, read-back, or the decode RAM table. The plug-in writes to the shared receiver card
 * singleton and reads the static language texts, so the tests read their results from that same
 * card. Values left behind by one test can reach the next, which is why some tests reset fields
 * before they assert.
 */
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Params;
using DecodeChip_DP32019ND;
using LangStrResource;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using System;
using System.Linq;
using Xunit;

// The tests share the host's static state: the receiver card singleton and the language event.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DecodeChip_DP32019ND.Tests
{
    public class DP32019NDTests
    {
        /// <summary>
        /// This is the same singleton the plug-in writes to, so its fields hold the chip's output
        /// and keep whatever earlier tests left there.
        /// </summary>
        private readonly ReceiverCard card = CommonConstValue.Instance.ReceiverCardInstance;

        /// <summary>
        /// InitParam runs first because selecting by key looks up items in lists that the Manual
        /// set-up builds.
        /// </summary>
        private static DP32019ND Manual(int voltage, int mode)
        {
            var chip = new DP32019ND();
            chip.InitParam(TransferState.Manual);
            chip.BlankVoltage = new KeyAndValue() { Key = voltage };
            chip.EliminationMode = new KeyAndValue() { Key = mode };
            return chip;
        }

        [Fact]
        public void ManualSetUpBuildsListsAndSelectsByKey()
        {
            var chip = new DP32019ND();
            chip.InitParam(TransferState.Manual);

            // The test fixes only the ends of the voltage list (key 0 is 1.75V, key 7 is 3.50V)
            // and the default selection of 2.75V.
            Assert.Equal(Enumerable.Range(0, 8), chip.BlankVoltage_ItemSourse.Select(x => x.Key));
            Assert.Equal("1.75V", chip.BlankVoltage_ItemSourse[0].DispalyName);
            Assert.Equal("3.50V", chip.BlankVoltage_ItemSourse[7].DispalyName);
            Assert.Equal(2, chip.EliminationMode_ItemSourse.Count);
            Assert.Equal("2.75V", chip.BlankVoltage.DispalyName);
            Assert.Same(chip.EliminationMode_ItemSourse[0], chip.EliminationMode);

            // Setting a key makes the chip select its own list item with that key. Null leaves the
            // previous selection (key 6) in place, and key 9, which is outside 0 to 7, clears the
            // selection to null.
            chip.BlankVoltage = new KeyAndValue() { Key = 6 };
            Assert.Same(chip.BlankVoltage_ItemSourse[6], chip.BlankVoltage);
            chip.BlankVoltage = null;
            Assert.Same(chip.BlankVoltage_ItemSourse[6], chip.BlankVoltage);
            chip.BlankVoltage = new KeyAndValue() { Key = 9 };
            Assert.Null(chip.BlankVoltage);
        }

        [Fact]
        public void SmartSetUpRebuildsModesAndKeepsSelection()
        {
            var chip = Manual(4, 1);
            var voltages = chip.BlankVoltage_ItemSourse;
            var modes = chip.EliminationMode_ItemSourse;

            chip.InitParam(TransferState.Smart);

            // Smart set-up builds a new mode list but picks key 1 again from it, and it leaves the
            // voltage list instance untouched.
            Assert.NotSame(modes, chip.EliminationMode_ItemSourse);
            Assert.Same(chip.EliminationMode_ItemSourse[1], chip.EliminationMode);
            Assert.Same(voltages, chip.BlankVoltage_ItemSourse);
        }

        [Fact]
        public void LanguageSwitchRenamesModesAndKeepsSelection()
        {
            var chip = Manual(4, 1);
            ModeBase.LangStrs["chipF_NormalModeStr"] = "Normal";
            ModeBase.LangStrs["Cabinet_OpenRoadDisplayEnhancedMode"] = "Enhanced";
            // The texts are cleared in finally, so later tests get default names even if the
            // handler throws. The assertions still see the new names after the clear because the
            // switch put them into the items.
            try
            {
                ConstValue.OnSwitchLanguage();
            }
            finally
            {
                ModeBase.LangStrs.Clear();
            }

            Assert.Equal(new[] { "Normal", "Enhanced" }, chip.EliminationMode_ItemSourse.Select(x => x.DispalyName));
            Assert.Same(chip.EliminationMode_ItemSourse[1], chip.EliminationMode);
        }

        [Fact]
        public void PackagesCarryThePackedParameterByte()
        {
            ICommunication2 chip = Manual(4, 1);

            var request = Assert.Single(chip.GetPackages<PackageRequest>());
            // With voltage 4 and mode 1 the packed byte is 0x0C. It goes out as a request at tag
            // 0xA0, offset 0x18E and as a block at 0x0200018E, which is the same offset above
            // 0x02000000. The card also keeps the byte.
            Assert.Equal(0xA0, request.TagAddr);
            Assert.Equal(0x18E, request.Offset);
            Assert.Equal(new byte[] { 0x0C }, request.DataFour);
            var block = Assert.Single(chip.GetPackages<Block>());
            Assert.Equal(0x0200018E, block.Address);
            Assert.Equal(new byte[] { 0x0C }, block.Data);
            Assert.Equal(0x0C, card.ConstData.DecodeParam.CbbPublcDecodeParam);

            // With voltage 5 and mode 0 the packed byte is 0x09.
            Assert.Equal(new byte[] { 0x09 }, Assert.Single(((ICommunication2)Manual(5, 0)).GetPackages<PackageRequest>()).DataFour);

            var smartOnly = new DP32019ND();
            smartOnly.InitParam(TransferState.Smart);
            // A chip set up only in Smart mode returns null rather than a list, so callers must
            // check for null.
            Assert.Null(smartOnly.GetPackages<PackageRequest>());
        }

        [Fact]
        public void ReadBackSelectsFromParameterByte()
        {
            var chip = Manual(4, 0);
            IConvertChipReadDataFromScanBoard reader = chip;
            var target = card;
            // Offset 0x18E is where the packed byte is read back from, the same offset the
            // packages write to.
            var data = new byte[0x1FF];
            data[0x18E] = 0x0D;

            // A missing area and an area of 0x1FF bytes both leave the selection at voltage 4,
            // mode 0. Only after the area grows to 0x200 bytes is 0x0D read, which gives voltage 5
            // and mode 1.
            reader.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam(), ref target);
            reader.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam() { Address200Data = data }, ref target);
            Assert.Equal(4, chip.BlankVoltage.Key);
            Assert.Equal(0, chip.EliminationMode.Key);

            Array.Resize(ref data, 0x200);
            reader.AnalysisChipRelatedData(new CabinetConvertHelper.RecviverCardReadParam() { Address200Data = data }, ref target);
            Assert.Equal(5, chip.BlankVoltage.Key);
            Assert.Equal(1, chip.EliminationMode.Key);
        }

        [Fact]
        public void DecodeRamTableMergesTableCThenAAndB()
        {
            IDecodeCbbInterface chip = Manual(6, 1);
            var cbb = card.ConstData.DecodeParamCBB;
            // These fields are reset so that values left by earlier tests don't end up in the
            // merged table.
            cbb.DecodeRamTableA = null;
            cbb.DecodeRamTableB = null;
            cbb.ScanSwitchBaseAddr = 0;
            var tableC = new string('0', 20) + "40404042626260408";

            // A null buffer comes back as null, yet ScanSwitchBaseAddr is still set to 38. An
            // empty buffer comes back as the same instance.
            Assert.Null(chip.GetDecodeRamTable(null));
            Assert.Equal(38u, cbb.ScanSwitchBaseAddr);
            var empty = new byte[0];
            Assert.Same(empty, chip.GetDecodeRamTable(empty));

            var bytes = chip.GetDecodeRamTable(new byte[32]);
            Assert.Equal(tableC, new string(cbb.DecodeRamTableC));
            Assert.Equal(38u, cbb.FirstScanSwitchBaseAddr);
            Assert.Equal(1, cbb.TimingConfigMode);
            Assert.Equal(1, cbb.DecodeParallel);
            // Table C has 37 digits. It is padded to 38, which fills 19 bytes, and the other 13
            // bytes of the 32 stay zero, giving 26 zero digits.
            Assert.Equal("00000000000000000000404040426262604080" + new string('0', 26), Convert.ToHexString(bytes));

            cbb.BlankTime = 3;
            cbb.RowChangPointEndLabCbb = 4;
            cbb.RowCtrlEnd = 5;
            // In Smart mode, tables A (00030004) and B (0005) follow C's 19 bytes as 6 more bytes,
            // leaving 7 zero bytes, or 14 zero digits. FirstScanSwitchBaseAddr moves to 46 while
            // ScanSwitchBaseAddr stays at 38.
            bytes = chip.GetDecodeRamTable(new byte[32], true);
            Assert.Equal(38u, cbb.ScanSwitchBaseAddr);
            Assert.Equal(46u, cbb.FirstScanSwitchBaseAddr);
            Assert.Equal("00000000000000000000404040426262604080" + "000300040005" + new string('0', 14), Convert.ToHexString(bytes));
        }
    }
}
