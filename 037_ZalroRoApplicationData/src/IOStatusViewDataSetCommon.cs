/*
 * Holds seven lists of signal record types, and lets callers read or write the on/off value of a
 * MachingsData entry found by control id. Each write raises a data-changed event carrying that id.
 * The lists are plain settable properties that start out null and are not created by the
 * constructor, so MachingsDataList must be assigned before either lookup method is called.
 */
using ZalroRo.Common.Data;
using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// IntputOutputViewDataSet
    /// </summary>
    public class IOStatusViewDataSetCommon : DataSet
    {
        #region フィールド

        List<MachingsData> machingsDataList;
        List<SIGAData> sigaDataList;
        List<SIGBData> sigbDataList;
        List<SIGPData> sigpDataList;
        List<SIGIData> sigiDataList;
        List<SIGOData> sigoDataList;
        List<SIGCData> sigcDataList;

        #endregion


        #region プロパティ

        /// <summary>
        /// 
        /// </summary>
        public List<MachingsData> MachingsDataList
        {
            get { return machingsDataList; }
            set { machingsDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="value"></param>
        public void SetMachingsDataValue(int controlId, bool value)
        {
            // Only the first entry with a matching id is updated, and only then is the change
            // event raised. If no entry matches, nothing changes and no event fires. A null
            // MachingsDataList throws here.
            foreach (MachingsData data in this.MachingsDataList)
            {
                if (data.Control_id == controlId)
                {
                    data.Onoff_Value = value;

                    // The event carries the control id so listeners can tell which entry changed.
                    this.FireDataChangedEvent(controlId);
                    return;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="controlId"></param>
        /// <returns></returns>
        public bool GetMachingsDataValue(int controlId)
        {
            // Returns false when no entry matches, so a missing id reads the same as an entry that
            // is off. For example, with ids 1 and 2 present, asking for 5 returns false.
            bool v = false;
            foreach(MachingsData data in this.MachingsDataList)
            {
                if(data.Control_id == controlId)
                {
                    v = data.Onoff_Value;
                    break;
                }
            }

            return v;
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGAData> SigaDataList
        {
            get { return sigaDataList; }
            set { sigaDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGBData> SigbDataList
        {
            get { return sigbDataList; }
            set { sigbDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGPData> SigpDataList
        {
            get { return sigpDataList; }
            set { sigpDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGIData> SigiDataList
        {
            get { return sigiDataList; }
            set { sigiDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGOData> SigoDataList
        {
            get { return sigoDataList; }
            set { sigoDataList = value; }
        }

        /// <summary>
        /// 
        /// </summary>
        public List<SIGCData> SigcDataList
        {
            get { return sigcDataList; }
            set { sigcDataList = value; }
        }

        #endregion
        /// <summary>
        /// 
        /// </summary>
        public IOStatusViewDataSetCommon()
            : base()
        {

        }
    }
}
