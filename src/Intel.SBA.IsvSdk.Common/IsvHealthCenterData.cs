/*
 * Wraps the list of task data entries, created once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Intel.SBA.IsvSdk.Common
{
    [Serializable]
    [XmlInclude(typeof(List<IsvTaskData>))]
    public class IsvHealthCenterData
    {

        private readonly List<IsvTaskData> _tasksData;

        /// <summary>
        /// Has no setter, so XmlSerializer adds deserialized tasks to this same list.
        /// </summary>
        public List<IsvTaskData> TasksData
        {
            get { return _tasksData; }
        }

        public IsvHealthCenterData()
        {
            this._tasksData = new List<IsvTaskData>();
        }
    }
}
