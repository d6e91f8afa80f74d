/*
 * Exposes two settings for the DP32019ND decode chip, a blanking voltage and an elimination mode,
 * each as a bindable item list plus a selected item, and turns them into chip data. Setting either
 * selection rebuilds the ramTable string. GetDecodeRamTable turns that string into decode table C
 * and merges it with tables A and B of the shared receiver card. GetPackages packs both selections
 * into one byte written at offset 0x18E, and AnalysisChipRelatedData reads that byte back from
 * scan-board data into the selections. InitParam must run first, because the setters ignore values
 * until their item lists exist.
 */
using ChipCommon.Attributes;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.Params;
using DecodeChip_DP32019ND.Properties;
using GalaSoft.MvvmLight;
using LangStrResource;
using Nova.DMLayer.Common.Data;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DecodeChip_DP32019ND
{
    [ChipPluginAttribute("DP32019ND", "1", false, "1.0.0", "")]
    public class DP32019ND : CodeChipAbstract, ICommunication2, IConvertChipReadDataFromScanBoard, IDecodeCbbInterface
    {
        /// <summary>
        /// Overwritten by UpdateRamTable with the result of DecodeScanboardData. GetDecodeRamTable
        /// calls UpdateRamTable before reading it, so there this initial value is always replaced
        /// first.
        /// </summary>
        private string ramTable = "040404040404040408";

        /// <summary>
        /// Shared receiver card; GetPackages and GetDecodeRamTable write decode settings into its
        /// ConstData.
        /// </summary>
        private readonly ReceiverCard receiver = CommonConstValue.Instance.ReceiverCardInstance;

        #region 参数

        private ObservableCollection<KeyAndValue> blankVoltage_ItemSourse = null;
        private KeyAndValue blankVoltage = null;

        private ObservableCollection<KeyAndValue> eliminationMode_ItemSourse = null;
        private KeyAndValue eliminationMode = null;


        /// <summary>
        /// Manual builds both lists with default selections. Smart rebuilds only the mode list and
        /// keeps the earlier mode by Key, falling back to the first entry when there was none.
        /// </summary>
        public override void InitParam(TransferState transferState)
        {
            if (transferState == TransferState.Manual) InitItemSource();
            else if (transferState == TransferState.Smart)
            {
                var previousMode = EliminationMode;
                InitEliminationMode();
                if (previousMode != null) EliminationMode = EliminationMode_ItemSourse.FirstOrDefault(item => item.Key == previousMode.Key);
                else EliminationMode = EliminationMode_ItemSourse[0];
            }

            // Unsubscribing before subscribing keeps repeated InitParam calls from attaching the
            // handler more than once.
            ConstValue.SwitchLanguage -= UpdateSwitchLanguage;
            ConstValue.SwitchLanguage += UpdateSwitchLanguage;
        }

        public ObservableCollection<KeyAndValue> BlankVoltage_ItemSourse
        {
            get { return blankVoltage_ItemSourse; }
            set { blankVoltage_ItemSourse = value; RaisePropertyChanged("BlankVoltage_ItemSourse"); }
        }
        public KeyAndValue BlankVoltage
        {
            get { return blankVoltage; }
            set
            {
                // Null values are ignored, as is any value arriving before the list is built.
                if (value == null || blankVoltage_ItemSourse == null) return;
                // The item is looked up by Key, so the stored instance always comes from the
                // current list; the value passed in may belong to an older list.
                blankVoltage = BlankVoltage_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                UpdateRamTable();
                RaisePropertyChanged("BlankVoltage");
            }
        }
        public ObservableCollection<KeyAndValue> EliminationMode_ItemSourse
        {
            get { return eliminationMode_ItemSourse; }
            set { eliminationMode_ItemSourse = value; RaisePropertyChanged("EliminationMode_ItemSourse"); }
        }
        public KeyAndValue EliminationMode
        {
            get { return eliminationMode; }
            set
            {
                if (value == null || eliminationMode_ItemSourse == null) return;
                eliminationMode = EliminationMode_ItemSourse.FirstOrDefault(x => value.Key == x.Key);
                UpdateRamTable();
                RaisePropertyChanged("EliminationMode");
            }
        }

        #endregion



        #region private 


        /// <summary>
        /// Voltage falls back to 4 and mode to 0 when a selection is missing, for example while
        /// InitItemSource sets the voltage before any mode exists.
        /// </summary>
        private void UpdateRamTable()
        {
            int voltage = 4, mode = 0;
            if (BlankVoltage != null) voltage = BlankVoltage.Key;
            if (EliminationMode != null) mode = EliminationMode.Key;

            #region 更新译码表

            byte[] bytes = new byte[] { 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x04, 0x00, 0x08 };

            // The third item of each tuple is a single bit. Entries 8 and 9 take voltage bit 2,
            // entries 10 and 11 take mode bit 0, entries 12 and 13 take voltage bit 1, and entries
            // 14 and 15 take voltage bit 0. Example: voltage 4 (binary 100) with mode 0 gives 1
            // for entries 8 and 9 and 0 for all the others.
            List<Tuple<int, int, int>> param = new List<Tuple<int, int, int>>()
            {
                Tuple.Create(8,1,(voltage&0x04)>>2),
                Tuple.Create(9,1,(voltage&0x04)>>2),

                Tuple.Create(10,1,mode&0x01),
                Tuple.Create(11,1,mode&0x01),
                
                Tuple.Create(12,1,(voltage&0x02)>>1),
                Tuple.Create(13,1,(voltage&0x02)>>1),

                Tuple.Create(14,1,voltage&0x01),

                Tuple.Create(15,1,voltage&0x01)
            };
            ramTable = DecodeScanboardData(bytes, param);

            #endregion
        }



        private void InitItemSource()
        {
            #region 消影电压
            List<KeyAndValue> blankingvoltageDatas = new List<KeyAndValue>();
            for (int i = 0; i < 8; i++)
            {
                // Eight steps of 0.25 V starting at 1.75 V, so i = 0 gives "1.75V" and i = 7 gives
                // "3.50V"; Key is the step index.
                var displaystr = (1.75 + i * (0.25)).ToString("f2") + "V";
                blankingvoltageDatas.Add(new KeyAndValue() { Key = i, Value = i, DispalyName = displaystr });
            }
            BlankVoltage_ItemSourse = new ObservableCollection<KeyAndValue>(blankingvoltageDatas);
            // Index 4 (2.75V) is the default and matches the fallback voltage in UpdateRamTable.
            BlankVoltage = BlankVoltage_ItemSourse[4];
            #endregion

            #region 消影方式
            InitEliminationMode();
            EliminationMode = EliminationMode_ItemSourse[0];
            #endregion

        }

        private void InitEliminationMode()
        {
            List<KeyAndValue> eliminationModeDatas = new List<KeyAndValue>()
            {
                new KeyAndValue(){ Key=0,Value=0,DispalyName=LangStrResource.ModeBase.GetLangStrEx("正常模式","chipF_NormalModeStr")},
                new KeyAndValue() {Key=1,Value=1,DispalyName=LangStrResource.ModeBase.GetLangStrEx("开路显示增强模式","Cabinet_OpenRoadDisplayEnhancedMode") },
            };
            EliminationMode_ItemSourse = new ObservableCollection<KeyAndValue>(eliminationModeDatas);
        }


        /// <summary>
        /// Only the mode list is rebuilt, because the voltage labels are numeric and do not change
        /// with the language.
        /// </summary>
        private void UpdateSwitchLanguage()
        {
            KeyAndValue previousMode = EliminationMode;
            

            #region 消影方式
            EliminationMode_ItemSourse = new ObservableCollection<KeyAndValue>()
            {
                new KeyAndValue(){ Key=0,Value=0,DispalyName=LangStrResource.ModeBase.GetLangStrEx("正常模式","chipF_NormalModeStr")},
                new KeyAndValue() {Key=1,Value=1,DispalyName=LangStrResource.ModeBase.GetLangStrEx("开路显示增强模式","Cabinet_OpenRoadDisplayEnhancedMode") },
            };
            // Reselecting by Key keeps the user's choice while switching to the newly translated
            // display names.
            EliminationMode = EliminationMode_ItemSourse.FirstOrDefault(x => x.Key == previousMode.Key);
            #endregion
        }

        #endregion

        #region 生成自动配置数据
        public List<TSource> GetPackages<TSource>()
        {
            // Returns null, not an empty list, when either selection is missing.
            if (BlankVoltage == null || EliminationMode == null) return null;
            var voltage = BlankVoltage.Key;
            var mode = EliminationMode.Key;
            var result = new List<TSource>();


            // Keeps voltage bits 0 and 1 and moves bit 2 up to bit 3, which frees bit 2 for the
            // mode.
            var param = ((voltage & 0x04) << 1) | (voltage & 0x03);

            // Example: voltage 5 with mode 1 gives param (4 << 1) | 1 = 9, and 9 | (1 << 2) = 13
            // (0x0D).
            var displayRamParam = (byte)((param & 0xFB) | ((mode & 0x01) << 2));

            receiver.ConstData.DecodeParam.CbbPublcDecodeParam = displayRamParam;
            // Only PackageRequest and Block are handled; any other type yields an empty list.
            if (typeof(TSource) == typeof(PackageRequest))
            {
                result.Add((TSource)(object)GetPackage<PackageRequest>(new PackageRequest()
                {
                    TagAddr = 0xA0,
                    DataFour = new byte[] { displayRamParam },
                    Offset = 0x18E,
                    SleepTime = 0,
                }));
            }
            else if (typeof(TSource) == typeof(Block))
            {
                // Same byte and offset as the request branch, addressed as 0x02000000 plus 0x18E.
                result.Add((TSource)(object)GetPackage<Block>(SendPackage.GetBlock(new byte[] { displayRamParam }, 0x02000000 + 0x18E, 0, 0, 0)));
            }
            return result;
        }
        #endregion

        #region 解析参数
        public void AnalysisChipRelatedData(CabinetConvertHelper.RecviverCardReadParam readScanBoardParam, ref ReceiverCard card)
        {
            // The length check keeps index 0x18E in range. The byte is decoded in reverse of
            // GetPackages: mode is bit 2, since >> binds tighter than &.
            if ((readScanBoardParam == null) || readScanBoardParam.Address200Data == null || readScanBoardParam.Address200Data.Length < 0x200) return;

            //Address200 中带消影电压和消影方式的数据
            var data = readScanBoardParam.Address200Data;

            //有用数据只有 0x18E 该字节数据中包含[消影电压和消影方式]的值
            EliminationMode = EliminationMode_ItemSourse?.FirstOrDefault(x => x.Key == (data[0x18E] >> 2 & 0x01));
            // Bit 3 returns to voltage bit 2. Example: 0x0D gives (13 & 3) | ((13 >> 1) & 4) = 1 |
            // 4 = 5, with mode 1, matching GetPackages. If the lists were never built, the ?.
            // yields null and the setters ignore it.
            var voltage = (data[0x18E] & 0x03) | ((data[0x18E] >> 1) & 0x04);
            BlankVoltage = BlankVoltage_ItemSourse?.FirstOrDefault(x => x.Key == voltage);
        }
        #endregion


        #region 获取译码

        /// <summary>
        /// In smart mode the CBB decode parameters are reinitialised first. The ram table is then
        /// refreshed from the current selections before it is processed.
        /// </summary>
        public byte[] GetDecodeRamTable(byte[] ramtable= default(byte[]), bool issmart = false)
        {

            if (issmart)
            {
                //先初始化译码
                InitDecodeParam();
                UpdateDecodeRamTable(receiver.ConstData.DecodeParamCBB.BlankTime, receiver.ConstData.DecodeParamCBB.RowChangPointEndLabCbb, receiver.ConstData.DecodeParamCBB.RowCtrlEnd);

            }


            UpdateRamTable();
            receiver.ConstData.DecodeParamCBB.TimingConfigMode = 1;
            receiver.ConstData.DecodeParamCBB.DecodeParallel = 1;

            List<Tuple<int, int, int>> param = new List<Tuple<int, int, int>>()
            {
                Tuple.Create(0,0,20),

            };
            var decodeData = ProcessArray(ramTable.ToCharArray(), param);
            // The clone gives table C its own array, separate from decodeData, which is merged
            // below.
            receiver.ConstData.DecodeParamCBB.DecodeRamTableC = (char[])decodeData.Clone();
            // The table C length is rounded up to even; 19 becomes 20 and 18 stays 18.
            receiver.ConstData.DecodeParamCBB.ScanSwitchBaseAddr = (uint)((decodeData.Length % 2) == 0 ? decodeData.Length : decodeData.Length + 1);
            int length = receiver.ConstData.DecodeParamCBB.DecodeRamTableA == null ? 0 : receiver.ConstData.DecodeParamCBB.DecodeRamTableA.Length;
            // Same rounding applied to the combined length of C and A, with a null A counting as
            // 0.
            receiver.ConstData.DecodeParamCBB.FirstScanSwitchBaseAddr = (uint)(((decodeData.Length + length) % 2) == 0 ? decodeData.Length + length : decodeData.Length + length + 1);
            // The receiver-card fields above are updated even when no target array is given; a
            // null or empty one is returned unchanged.
            if (ramtable == null || ramtable.Length == 0) return ramtable;
            else
            CopyArrayMerge(decodeData, receiver.ConstData.DecodeParamCBB.DecodeRamTableA, receiver.ConstData.DecodeParamCBB.DecodeRamTableB, ref ramtable);
            return ramtable;
        }

        #endregion


    }
}
