/*
 * Saves the metrics file through MetricsMethod. When an upload is due and allowed, it uploads the
 * stored report files and then the metrics file over HTTPS. Only the UMS host process does this
 * work itself; other processes start the agent service and forward the call through a named-pipe
 * WCF proxy. The due check combines the file's age (or an UploadNow registry flag) with a chain of
 * conditions, and some of those conditions delete files or write registry values as they run. The
 * constructor initializes MetricsMethod and Dispose saves it, and the Metrics service wraps each
 * request in a using block.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using MetricsBL.MetricsWCF;
using MetricsMethod;
using VAIOCare.Utilities.KeyUtilities;
using VAIOCare.Utilities.VCUtilities;
using VAIOCareToolkit.APIs;
using VAIOCareToolkit.App;
using VAIOCareToolkit.HighPrivilegeCommonFunc;
using VAIOCareToolkit.Metrics;
using System.Linq;

namespace MetricsBL
{
    /// <summary>
    /// MetricsUpload saves the metrics through MetricsMethods and uploads the
    /// metrics file and the intel report files to the metrics server.
    /// </summary>
    [Export(typeof(IMetricsSaveUpload))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MetricsUpload : MetricsBase, IMetricsSaveUpload, IDisposable
    {
        /// <summary>
        /// Path of the metrics file that is saved, age-checked, uploaded and deleted.
        /// </summary>
        private readonly string _fileName = VCPathManager.MetricsFilePath;
        readonly MetricsMethod.MetricsMethod _metricsMethod = new MetricsMethod.MetricsMethod();
        [Import(typeof(IUploadManager))]
        private IUploadManager _uploadManager;

        #region local variables
        [Import]
        private IHighPrivilegeCommonFunc _highPrivilegeCommonFunc;
        /// <summary>
        /// UploadEnabledForRegion sets this from the server status, and UploadIntelMetrics reads
        /// it. DoUploadMetrics therefore calls TimeToUpload first on the same instance.
        /// </summary>
        private string _metricsServerStatus;
        /// <summary>
        /// The caller's time. Every age, retry and file-name calculation uses it rather than the
        /// system clock.
        /// </summary>
        private DateTime _currentDateTime;
        private string _formattedDateTime; 
        #endregion

        
        /// <summary>
        /// MetricsMethod is initialized with the version, numeric region and culture folder before
        /// any save or upload.
        /// </summary>
        public MetricsUpload()
        {
            VCCommonFunc instance = VCCommonFunc.Instance;
            string versionString = instance.GetVersion();

            // initialize the metrics object
            _metricsMethod.Initialize("VAIO Care", versionString, instance.GetRegionEnumValue().ToString(), instance.CultureFolder);
        }

        public void Dispose()
        {
            // The Metric.xml requires being saved one final time to save any
            // changes from the newly initialized default version to be saved to Metrics.xml
            _metricsMethod.UpdateMetrics();
        }
       
        /// <summary>
        /// In UMS, the time is stored and formatted, the metrics are saved, and an upload runs if
        /// it is due. Elsewhere the agent service is started, and the call goes over the pipe only
        /// if the proxy opens within WaitForEvent's retries. If it never opens, nothing happens.
        /// </summary>
        public void UploadMetrics(DateTime currentDateTime)
        {
            try
            {
                if (AppCore.HostProcess == VCHostProcess.UMS)
                {
                    _currentDateTime = currentDateTime;
                    _formattedDateTime = MetricsUtility.FormatDate(_currentDateTime);

                    DoUploadMetrics();
                }
                else
                {
                    VCCommonFunc.Instance.OpenVCAgentServic();
                    MetricsProxy proxy = new MetricsProxy();
                    if (MetricsProxy.WaitForEvent(ref proxy))
                    {
                        proxy.UploadMetrics(currentDateTime);
                        proxy.Close();
                    }
                }
            }
            // VC 6.0 Do nothing since that branch have Meteric DLLs dependencies
            catch {} 
                       
        }

        /// <summary>
        /// True only when the upload time has passed and every collection condition holds. The
        /// &amp;&amp; chain stops at the first false, so later checks and their side effects are
        /// skipped.
        /// </summary>
        public bool TimeToUpload(DateTime currentDateTime)
        {
            _currentDateTime = currentDateTime;
            return UploadTimeExpired() && MetricsCollectionAllowed();
        }

        /// <summary>
        /// An UploadNow registry value of "1" forces an upload. Otherwise the metrics file must
        /// exist and be more than 7 days old by creation time. For example, a file created on the
        /// 1st at 10:00 becomes due after the 8th at 10:00.
        /// </summary>
        private bool UploadTimeExpired()
        {
			var fileInfo = new FileInfo(_fileName);
            var uploadnow = VCCommonFunc.GetRegistryValue("UploadNow");
			if (uploadnow == "1")
            {
                return true;
            }
            else
			{
                /*          and still has a Metrics.xml or uploads are not attempted if the upload time has't passed
                 *          This ensures that we maintain a uniform upload period cycle */
                if (File.Exists(_fileName))
                {
                    return (fileInfo.CreationTime.AddDays(7) < _currentDateTime);
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// The metrics are saved first so the uploaded file holds the latest data. Report files are
        /// uploaded before the metrics file.
        /// </summary>
        private void DoUploadMetrics()
        {
            _metricsMethod.UpdateMetrics();
            if (TimeToUpload(_currentDateTime))
            {
                UploadIntelMetrics();
                UploadLogs();
            }
        }

        /// <summary>
        /// UploadEnabledForRegion, ExceededMaxUploadPeriod and IsOldMetricsFile can delete files or
        /// write the registry. Each runs only if every check to its left passed.
        /// </summary>
        private bool MetricsCollectionAllowed()
        {
            return MetricsUtility.EULAAccepted && MetricsEnabled() && RetryTimeLimitPassed(_currentDateTime) && !CachedServerDisabledUpload(_currentDateTime) && UploadEnabledForRegion() && !ExceededMaxUploadPeriod() && !IsOldMetricsFile();
        }
        private static bool MetricsEnabled()
        {
            return MetricsCommon.MetricsEnabled;
        }
        /// <summary>
        /// A metrics file created more than six months before the current time counts as old, for
        /// example one created on 15 January is old after 15 July. The report files are deleted,
        /// but the metrics file itself is left in place here.
        /// </summary>
        private bool IsOldMetricsFile()
        {
             // Of no use of keeping metrics file that's more than 180 days (6 months)
            // Purging requirement
            var isOld = false;
            var fileInfo = new FileInfo(_fileName);
            if (File.Exists(_fileName))
            {
                if (fileInfo.CreationTime.AddMonths(6) < _currentDateTime)
                {
                    DeleteIntelReports();
                    isOld = true;
                }
            }
            return isOld;
        }
        /// <summary>
        /// The base class decides whether the maximum period is exceeded. When it is, the report
        /// files are removed as well.
        /// </summary>
        private bool ExceededMaxUploadPeriod()
        {
            var flag = ExceededMaxUploadPeriod(_currentDateTime);
            if (flag)
            {
                DeleteIntelReports();
            }
            return flag;
        }

        /// <summary>
        /// A server status of "disable" (compared without regard to case) deletes the metrics and
        /// report files, stores the formatted time in the DisableMetrics registry value, and blocks
        /// the upload. Any other status, or an exception while fetching it, allows the upload.
        /// </summary>
        private bool UploadEnabledForRegion()
        {
            try
            {
                _metricsServerStatus = GetMetricsServerStatus();
                // true to upload Metrics
                // false to ignore the upload and remove Metrics.xml when upload is next attempted
                if (_metricsServerStatus.Equals("disable", StringComparison.OrdinalIgnoreCase))
                {
                    DeleteFile(_fileName);
                    DeleteIntelReports();
                    _formattedDateTime = MetricsUtility.FormatDate(_currentDateTime);

                    // Resolved through AppCore when MEF did not fill the import, as happens when
                    // the class is constructed with new.
                    if (_highPrivilegeCommonFunc == null)
                    {
                        _highPrivilegeCommonFunc = AppCore.ApplicationService.GetInstanceOf<IHighPrivilegeCommonFunc>();
                    }
                    _highPrivilegeCommonFunc.SetRegistryValue("DisableMetrics", _formattedDateTime);
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// A status of exactly "false" trims the report files and sets a retry date without
        /// uploading. Status "true" with no report files and no metrics file ends early. Otherwise
        /// reports upload newest first, each one deleted after it succeeds. The loop stops at the
        /// first failure, so older files wait for the next run.
        /// </summary>
        private void UploadIntelMetrics()
        {
            var fileArr = GetIntelFiles();
            if (_metricsServerStatus.Equals("false"))
            {
                RemoveExcessIntelFiles(fileArr);
                SetRetryDate(_currentDateTime);
                return;
            }

            if (_metricsServerStatus.Equals("true") && fileArr.Length == 0)
            {
                if (!File.Exists(_fileName))
                { return; }
            }

            // Sort IntelReport files,  most recent first
            Array.Sort<FileSystemInfo>(fileArr, (a, b) => b.LastWriteTime.CompareTo(a.LastWriteTime));

            // Prefix taken from the base class for report uploads. The metrics file uses "VM"
            // instead.
            var methodName = GetPreName();
            foreach (var fileInfo in fileArr)
            {
                if (!Upload(methodName, fileInfo.FullName))
                { break; }

                DeleteFile(fileInfo.FullName);
            }
        }

        /// <summary>
        /// Passes the model and serial number to PrepareCallCenterData, then uploads the metrics
        /// file. On success UploadNow is cleared and the file is deleted, so the 7-day age check
        /// starts over with the next file. On failure a retry date is set.
        /// </summary>
        private void UploadLogs()
        {
            var model = string.Empty;
            var serialNumber = string.Empty;

            SystemInformationWrapper.Instance.GetModelName(ref model);
            SystemInformationWrapper.GetSerialNumber(ref serialNumber);
            _metricsMethod.PrepareCallCenterData(model, serialNumber);

            // Metrics.xml will be saved on GUID change-overs or time passed, but updated/saved on other occasions as well
            bool result = Upload("VM", _fileName);
            if (result)
            {
                VCCommonFunc.DeleteRegistryValue("UploadNow");
                DeleteFile(_fileName);
                
            }
            else
            {
                SetRetryDate(_currentDateTime);
            }
        }

        /// <summary>
        /// Returns false without trying when MetricsGUID is empty, and also when the upload manager
        /// throws. With prefix VM the name becomes VM_yyMMdd_HHmm_GUID.zip, with the GUID's dashes
        /// turned into underscores. An empty prefix adds no leading underscore.
        /// </summary>
        private bool Upload(string prePendName, string fileName)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(MetricsGUID))
            {
                // Uploaded file name format:  110214_0422_f738_bdec_091f_4ba1_f20d_a69ef187f997.zip
                //   yymmdd_HHMM_GUID
                var uploadFileName = _currentDateTime.ToString("yyMMdd_HHmm_", MetricsUtility.USCulture) + MetricsGUID.Replace("-", "_") + ".zip";
                if (!string.IsNullOrEmpty(prePendName))
                { uploadFileName = prePendName + "_" + uploadFileName; }

                // Use our new upload interface to initiate https upload
                const string UploadServer = "https://metrics-upload.example:443/perl/vcupload.pl";
                try
                {
                    // Resolved through AppCore when MEF did not fill the import.
                    if (_uploadManager == null)
                    {
                        _uploadManager = AppCore.ApplicationService.GetInstanceOf<IUploadManager>();
                    }

                    result = _uploadManager.UploadToServer("VAIO Care 6.0", uploadFileName, fileName, UploadServer);
                }
                catch
                {
                }
            }
            return result;
        }
    }
}
