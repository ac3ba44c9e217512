/*
 * A single shared Work holds a list of WorkItem entries, each pairing a WorkGroup with a callback
 * and a control. Add only appends to the list. Unlock clears the locking flag and starts the
 * BackgroundWorker of every listed item that is not already running. Nothing here removes items,
 * so each Unlock also starts again any finished worker still in the list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RennoFen.GMTool.TransferData;

namespace RennoFen.GMTool.CommonUtil
{
    public class Work
    {
        private static Work instance;
        public static Work Instance
        {
            get
            {
                if (instance == null)
                    instance = new Work();
                return instance;
            }
        }
        
        private List<WorkItem> workList = new List<WorkItem>();
        public Boolean locking = false;

        public Work()
        {
        }

        public void Lock()
        {
            locking = true;
        }

        public void Unlock()
        {
            locking = false;

            foreach (WorkItem w in workList)
            {
                if (!w.BgWorker.IsBusy)
                    w.BgWorker.RunWorkerAsync();
            }
        }

        internal List<WorkItem> WorkList
        {
            get
            {
                return workList;
            }

            set
            {
                workList = value;
            }
        }

        /// <summary>
        /// Receives the ResultGroup produced for a queued WorkGroup.
        /// </summary>
        public delegate void callback(ResultGroup rg);
        public void Add(WorkGroup wg, callback cb, Control c)
        {
            workList.Add(new WorkItem(wg, cb, c));
        }

        public void Add(WorkGroup wg, callback cb, Control c, bool groupErrorCheck, bool partErrorCheck)
        {
            workList.Add(new WorkItem(wg, cb, c, groupErrorCheck, partErrorCheck));
        }
        public void Add(WorkGroup wg, callback cb, Control c, string processingString, string completeString)
        {
            workList.Add(new WorkItem(wg, cb, c, processingString, completeString));
        }

        public void Add(WorkGroup wg, callback cb, Control c, string processingString, string completeString, bool groupErrorCheck, bool partErrorCheck)
        {
            // The WorkItem constructor takes the two flags before the two strings, the reverse of
            // this method's parameter order.
            workList.Add(new WorkItem(wg, cb, c, groupErrorCheck, partErrorCheck, processingString, completeString));
        }
    }
}
