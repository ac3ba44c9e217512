/*
 * Runs one WorkGroup's commands through the network layer on a BackgroundWorker and hands the
 * reply to a callback on invokeTarget's thread. The constructor starts the worker at once unless
 * it is busy or Work.Instance.locking is set. The worker sends the commands with
 * workItemReturnCallback as the reply handler, then polls Status every 500 ms until that handler
 * moves it off Process. On the UI thread the handler removes the item from Work.Instance.WorkList,
 * stops the progress bar for the last pending item, applies the group and part error checks chosen
 * by the flags, and runs the user callback. The completed handler then enables invokeTarget again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using RennoFen.GMTool.TransferData;
using RennoFen.GMTool.BaseData;
using RennoFen.GMTool.GmClientCommon;
using RennoFen.GMTool.Error;


namespace RennoFen.GMTool.CommonUtil
{
    internal class WorkItem
    {
        public WorkGroup Wg;
        public WorkStatus Status;
        public BackgroundWorker BgWorker;
        public Work.callback callback;
        /// <summary>
        /// ErrorCheck gates the whole reply on GroupError being OK; PartErrorCheck additionally
        /// requires Util.ErrorCheck to pass.
        /// </summary>
        public bool ErrorCheck = true;
        public bool PartErrorCheck = true;
        public string processingString = "Processing...";
        public string CompleteString = Language.Instance.GetLang(354);


        /// <summary>
        /// Control whose thread runs the reply handling and callback; it is enabled again when the
        /// worker completes.
        /// </summary>
        public Control invokeTarget;
        public WorkItem(WorkGroup wg, Work.callback callback, Control c)
        {
            // Only shows an alert; construction and the work still go on.
            if (wg.WaitOrderResponse && wg.Cg.CmdList.Count > 1)
            {
                UIUtil.Instance.Alert("only to allow the operation orderresponse 1.");
            }

            Wg = wg;
            this.callback = callback;
            invokeTarget = c;
            Status = WorkStatus.Ready;
            BgWorker = new BackgroundWorker();
            BgWorker.WorkerReportsProgress = true;
            BgWorker.WorkerSupportsCancellation = true;

            BgWorker.DoWork += new DoWorkEventHandler(BgWorker_DoWork);
            BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BgWorker_RunWorkerCompleted);
            // The overloads below set their fields only after this has already started the worker;
            // ErrorCheck and PartErrorCheck are first read when the reply arrives.
            excute();
        }
        public WorkItem(WorkGroup wg, Work.callback callback, Control c, bool errorCheck, bool partErrorCheck)
            : this(wg,callback,c)
        {
            ErrorCheck = errorCheck;
            PartErrorCheck = partErrorCheck;
        }
        public WorkItem(WorkGroup wg, Work.callback callback, Control c,string processingString,string CompleteString)
            : this(wg, callback, c)
        {
            this.processingString = processingString;
            this.CompleteString = CompleteString;
        }
        public WorkItem(WorkGroup wg, Work.callback callback, Control c, bool errorCheck, bool partErrorCheck,string processingString, string CompleteString)
            : this(wg, callback, c,processingString,CompleteString)
        {
            ErrorCheck = errorCheck;
            PartErrorCheck = partErrorCheck;
        }

        private void excute()
        {
            // If either condition holds, nothing is sent and the completed handler never runs.
            if (!BgWorker.IsBusy && !Work.Instance.locking)
            {
                BgWorker.RunWorkerAsync();
                Util.Instance.WriteLog(Wg.Cg.JobName+" Start --");
            }
        }


        private void BgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                UIUtil.Instance.SetMessage("Cancelled!", System.Drawing.Color.Red);
            }
            else if (e.Error != null)
            {
                UIUtil.Instance.SetMessage(e.Error.Message, System.Drawing.Color.Red);
            }
            Util.Instance.WriteLog(Wg.Cg.JobName+" Complete --");
            invokeTarget.Enabled = true;

            GC.Collect();
        }

        private void BgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // With no commands there is no reply: the item leaves the list and its callback
                // runs at once with a null result.
                if (Wg.Cg.CmdList.Count > 0)
                {
                    UIUtil.Instance.StartProgressbar();
                    Status = WorkStatus.Process;

                    RennoFen.GMTool.GmClientCommon.ReturnCallBack cb = new ReturnCallBack(workItemReturnCallback);

                    // The reply comes back through workItemReturnCallback, which sets Status to
                    // End or Error and so ends the loop below.
                    Network.Instance.SendCommand(Wg.Cg, cb);
                    Util.Instance.WriteLog(Wg.Cg.JobName+" SendCommand --");
                    while (Status == WorkStatus.Process)
                    {
                        System.Threading.Thread.Sleep(500);
                        Util.Instance.WriteLog(Wg.Cg.JobName + " Sleep --");
                    }

                }
                else
                {
                    // With no command there is no reply: the item leaves the list and its callback
                    // runs on invokeTarget's thread at once.
                    invokeTarget.Invoke(new MethodInvoker(delegate
                    {
                        Work.Instance.WorkList.Remove(this);
                        runCallback(this.callback, null);
                    }));
                    Status = WorkStatus.End;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and rethrown, so the completed handler shows them in e.Error.
                Util.Instance.WriteLog(DateTime.Now + " - WORK ERROR : " + ex.Message);
                throw;
            }
            finally
            {

                BgWorker.ReportProgress(100);
            }
        }

        private void workItemReturnCallback(ResultGroup rg)
        {
            // Invoke is synchronous, so the worker waits while the same method runs again on
            // invokeTarget's thread, where InvokeRequired is false.
            if (invokeTarget.InvokeRequired) invokeTarget.Invoke(new MethodInvoker(delegate
            {
                workItemReturnCallback(rg);
            }));
            else
            {
                Util.Instance.WriteLog(Wg.Cg.JobName + " Callback --" + Work.Instance.WorkList.Count);
                // The count is taken before this item is removed, so 1 or less means this is the
                // last pending item.
                if (Work.Instance.WorkList.Count <= 1)
                {
                    UIUtil.Instance.EndProgressbar();
                }
                Work.Instance.WorkList.Remove(this);


                // ErrorCheck off: the callback always runs. On: GroupError must be OK, and with
                // PartErrorCheck, Util.ErrorCheck must also pass; otherwise Status becomes Error
                // and the callback is skipped.
                if (ErrorCheck)
                {
                    if (rg.GroupError.Type == GroupErrorType.OK)
                    {
                        if (PartErrorCheck)
                        {
                            if (Util.Instance.ErrorCheck(rg, Wg.Cg.JobName))
                            {
                                Util.Instance.WriteLog(Wg.Cg.JobName + " Callback Start --");
                                runCallback(this.callback, rg);
                                // Status is set only after the callback returns, so the worker's
                                // polling loop keeps waiting for the callback to finish.
                                Status = WorkStatus.End;
                                Util.Instance.WriteLog(Wg.Cg.JobName + " RUN OK --");
                            }
                            else
                            {
                                Status = WorkStatus.Error;
                                Util.Instance.WriteLog(Wg.Cg.JobName + " PART ERROR --");
                            }
                        }
                        else
                        {
                            runCallback(this.callback, rg);
                            Status = WorkStatus.End;
                            Util.Instance.WriteLog(Wg.Cg.JobName + " RUN OK --");
                        }
                    }
                    else
                    {
                        Status = WorkStatus.Error;
                        Util.Instance.WriteLog(Wg.Cg.JobName + " GROUP ERROR OK --");
                    }
                }
                else
                {
                    runCallback(this.callback, rg);
                    Status = WorkStatus.End;
                    Util.Instance.WriteLog(Wg.Cg.JobName + " RUN OK --");
                }

            }
        }

        /// <summary>
        /// Skips a null callback; rg is null when the item had no commands.
        /// </summary>
        private void runCallback(Work.callback cb, ResultGroup rg)
        {
            
            if (cb != null)
            {
                cb.Invoke(rg);
            }

        }

    }
}
