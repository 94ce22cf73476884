/*
 * Runs one configuration transfer at a time on a background thread and reports the outcome on the
 * thread that started it. The transfer is one of three: a download of the data set by SetData, an
 * upload into that same object, or a write into Flash. Callers set the data and the completion
 * delegates first, then call DownloadData, UploadData or WriteIntoFlash, and each of these goes
 * through Run. Run publishes the mode and the bar visibility for binding, captures the caller's
 * SynchronizationContext and runs the operation. It then posts either the matching success
 * delegate or the error delegate back through Callback.
 */
using LocalTool.BaseINotify;
using System;
using System.Threading;
using System.Windows;

namespace SaftyRelay8903.CommUart
{
    /// <summary>
    /// 在后台线程执行配置的下载、上装或写入 Flash, 完成或出错后在调用者 (界面) 线程回调
    /// </summary>
    public class CDownloadUpload : BaseModel
    {
        /// <summary>
        /// Called with no arguments on the caller's context after an operation finishes without
        /// throwing.
        /// </summary>
        public delegate void Func_AfterOpt();
        /// <summary>
        /// Receives the exception thrown by the product communication object, and is called instead
        /// of the success delegate.
        /// </summary>
        public delegate void Func_AfterError(Exception e);

        /// <summary>
        /// 执行下载上装的产品通讯对象 (其 Percent 为进度)
        /// </summary>
        public ICommConfigApp m_cCommConfigApp;

        /// <summary>
        /// Shared with the worker thread: Download reads it, it is passed by ref to CommUpload so
        /// an upload may replace it, and GetData returns whatever is there afterwards.
        /// </summary>
        private ICommData_Config m_cData;
        private Func_AfterOpt m_FuncAfterDownload;
        private Func_AfterOpt m_FuncAfterUpload;
        private Func_AfterOpt m_FuncAfterWriteIntoFlash;
        private Func_AfterError m_FuncAfterError;

        public CDownloadUpload(ICommConfigApp cCommConfigApp)
        {
            m_cCommConfigApp = cCommConfigApp;
        }

        private string _upDownMode = "";
        /// <summary>
        /// 当前 (或最近) 的操作: Download、Upload、WriteIntoFlash
        /// </summary>
        public string UPDownMode
        {
            get { return _upDownMode; }
            set { _upDownMode = value; OnPropertyChanged("UPDownMode"); }
        }

        private Visibility _upDownVisibility = Visibility.Visible;
        /// <summary>
        /// 在线操作条的可见性 (操作期间及之后保持可见)
        /// </summary>
        public Visibility UPDownVisibility
        {
            get { return _upDownVisibility; }
            set { _upDownVisibility = value; OnPropertyChanged("UPDownVisibility"); }
        }

        /// <summary>
        /// 设置要下载的配置, 或上装时填充的空配置
        /// </summary>
        public void SetData(ICommData_Config cData)
        {
            m_cData = cData;
        }

        /// <summary>
        /// 获取配置 (上装后为继电器中的配置)
        /// </summary>
        public ICommData_Config GetData()
        {
            return m_cData;
        }

        public void SetDelegateFuncAfterDownload(Func_AfterOpt func)
        {
            m_FuncAfterDownload = func;
        }

        public void SetDelegateFuncAfterUpload(Func_AfterOpt func)
        {
            m_FuncAfterUpload = func;
        }

        public void SetDelegateFuncAfterWriteIntoFlash(Func_AfterOpt func)
        {
            m_FuncAfterWriteIntoFlash = func;
        }

        public void SetDelegateFuncAfterError(Func_AfterError func)
        {
            m_FuncAfterError = func;
        }

        /// <summary>
        /// 下载 SetData 设置的配置
        /// </summary>
        public void DownloadData()
        {
            // The lambda reads m_cData when the worker runs, but m_FuncAfterDownload is read now,
            // so a delegate set after this call is not used for this run.
            Run("Download", () => m_cCommConfigApp.CommDownload(m_cData), m_FuncAfterDownload);
        }

        /// <summary>
        /// 上装配置到 SetData 设置的对象
        /// </summary>
        public void UploadData()
        {
            // Passing the field by ref lets CommUpload put a new object in place; GetData then
            // returns that object.
            Run("Upload", () => m_cCommConfigApp.CommUpload(ref m_cData), m_FuncAfterUpload);
        }

        /// <summary>
        /// 将已下载的配置写入 Flash
        /// </summary>
        public void WriteIntoFlash()
        {
            Run("WriteIntoFlash", () => m_cCommConfigApp.Comm_WriteIntoFlash(), m_FuncAfterWriteIntoFlash);
        }

        /// <summary>
        /// Mode and visibility are set on the calling thread before the worker starts, so bindings
        /// see the change at once. The context and error delegate are captured now, so later setter
        /// calls do not affect a run already under way.
        /// </summary>
        private void Run(string mode, Action operation, Func_AfterOpt funcAfter)
        {
            UPDownMode = mode;
            UPDownVisibility = Visibility.Visible;
            // Null when Run is called off a UI thread; Callback then runs the result delegate
            // directly on the worker thread.
            SynchronizationContext context = SynchronizationContext.Current;
            Func_AfterError funcError = m_FuncAfterError;
            Thread thread = new Thread(() =>
            {
                // The exception is caught here instead of escaping the thread, so exactly one of
                // the two delegates is called per run.
                Exception error = null;
                try
                {
                    operation();
                }
                catch (Exception e)
                {
                    error = e;
                }
                Callback(context, () =>
                {
                    if (error == null)
                    {
                        funcAfter?.Invoke();
                    }
                    else
                    {
                        funcError?.Invoke(error);
                    }
                });
            });
            // A background thread does not keep the process alive if the application exits in the
            // middle of a transfer.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 在 context 的线程执行 action; 没有 context 时直接执行
        /// </summary>
        internal static void Callback(SynchronizationContext context, Action action)
        {
            if (context == null)
            {
                action();
            }
            else
            {
                // Post is asynchronous: the worker does not wait for the delegate, which runs
                // later on the context's thread.
                context.Post(state => action(), null);
            }
        }
    }
}
