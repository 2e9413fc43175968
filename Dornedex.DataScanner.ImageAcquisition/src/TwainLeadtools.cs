/*
 * Wraps a LEADTOOLS TWAIN session that scans pages into numbered TIFF files. The constructor reads
 * the file template and resolution from app settings. StartUp or SelectSource opens the session,
 * resets the page counter and hooks the page handler, and Scan relies on that session already
 * being open. Scan reads the scanner's current capabilities into twainCap, tries to push the
 * configured resolution, pixel units, black-and-white pixel type and optional legal size, then
 * acquires. Each acquired page is saved under DataPath and reported to ProgressCallback
 * subscribers. Scan and page errors go to ErrorLog, while start-up and shutdown errors are
 * rethrown as ApplicationException.
 */
using System;
using static Dornedex.Core.Type.Paper;
using Dornedex.DataScanner.Configuration;
using Dornedex.DataScanner.Core;
using Leadtools;
using Leadtools.Twain;

namespace Dornedex.DataScanner.ImageAcquisition
{
    #region Delegates

    /// <summary>
    /// A callback delegate made available to call back pageNumber after each page of image being saved.
    /// <c>ProgressCallback int pageNumber</c>
    /// </summary>
    public delegate void ImageAcquisitionProgressEventHandler(int pageNumber);

    #endregion

    public class TwainLeadtools : IDisposable
    {
        #region Constants

        /// <summary>
        /// Slots in twainCap, with TW_CAP_MAXCOUNT as the array length; the feeder slot is filled
        /// apart from the other five and decides whether IsFeederLoaded queries the scanner.
        /// </summary>
        private const int TW_CAP_UNIT_INDEX = 0,
                          TW_CAP_XRESOLUTION_INDEX = 1,
                          TW_CAP_YRESOLUTION_INDEX = 2,
                          TW_CAP_PIXELTYPE_INDEX = 3,
                          TW_CAP_FEEDERLOADED_INDEX = 4,
                          TW_CAP_SUPPORTED_SIZE = 5,
                          TW_CAP_MAXCOUNT = 6;

        #endregion

        #region Fields

        /// <summary>
        /// Backing delegate for ProgressCallback, null while nobody subscribes; it receives the
        /// running page number after each page is saved.
        /// </summary>
        private ImageAcquisitionProgressEventHandler progressCallback;

        private System.Windows.Forms.IWin32Window owner;
        private TwainSession twainSession;
        /// <summary>
        /// Capabilities cached by isCapabilityAvailable at each Scan and changed in place by
        /// setCapability; slots stay null until first read.
        /// </summary>
        private TwainCapability[] twainCap;

        private Configuration.Configuration config;
        private string fileTemplate;
        /// <summary>
        /// Set to zero at every session start-up and raised once per page, so numbering runs on
        /// across several Scan calls in one session.
        /// </summary>
        private int pageCounter;
        /// <summary>
        /// Target resolution in the units setCapability expects; a missing setting gives 0, because
        /// Convert.ToInt32 of null returns 0.
        /// </summary>
        private int imageResolution;
        private bool isDisposed;

        #endregion

        #region Events

        public event ImageAcquisitionProgressEventHandler ProgressCallback
        {
            add { progressCallback += value; }
            remove { progressCallback -= value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// A non-numeric ImageResolution setting makes init throw FormatException out of this
        /// constructor.
        /// </summary>
        public TwainLeadtools(System.Windows.Forms.IWin32Window owner, Configuration.Configuration config)
        {
            this.owner = owner;
            this.config = config;
            init();
            isDisposed = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Changing the template affects only pages saved after the change.
        /// </summary>
        public string FileTemplate
        {
            get { return fileTemplate; }
            set { fileTemplate = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the session, or shuts down and restarts an existing one, before showing the
        /// source dialog; when TWAIN is unavailable nothing is shown.
        /// </summary>
        public void SelectSource()
        {
            try
            {
                if (twainSessionStartUp())
                    twainSession.SelectSource();
            }
            catch (TwainException tex)
            {
                throw new ApplicationException(string.Format("Twain Error ({0}): {1}\n\n{2}",
                    tex.Code.ToString(),
                    tex.Message,
                    tex.StackTrace));
            }
        }

        /// <summary>
        /// Any failure, including no open session, is swallowed and reported as offline.
        /// </summary>
        public bool IsDeviceOnline()
        {
            bool online = false;

            try
            {
                TwainCapability twainDevOnline = twainSession.GetCapability(TwainCapabilityType.DeviceOnline, TwainGetCapabilityMode.GetCurrent);
                online = (bool) twainDevOnline.OneValue.Value;
            }
            catch { }

            return online;
        }

        /// <summary>
        /// Reports true when the feeder capability was never cached, because Scan has not run yet
        /// or the scanner didn't report it, and also when the query fails, so unknown counts as
        /// loaded. The value is queried fresh, not taken from the cache.
        /// </summary>
        public bool IsFeederLoaded()
        {
            try
            {
                if (twainCap[TW_CAP_FEEDERLOADED_INDEX] != null)
                {
                    TwainCapability cap = twainSession.GetCapability(TwainCapabilityType.FeederLoaded, TwainGetCapabilityMode.GetValues);
                    return (bool) cap.OneValue.Value;
                }
            }
            catch { }

            return true;
        }

        /// <summary>
        /// The result is discarded; when TWAIN is unavailable the session is left as it was and may
        /// still be null.
        /// </summary>
        public void StartUp()
        {
            twainSessionStartUp();
        }

        public void ShutDown()
        {
            twainSessionShutdown();
        }

        /// <summary>
        /// Never throws to the caller: every error is either logged or, for a user cancel, ignored.
        /// </summary>
        public void Scan()
        {
            TwainUserInterfaceFlags uiflags;
            bool b;

            try
            {
                // isCapabilityAvailable sits left of the && so capabilities are read on every
                // scan, even when HideScannerUI is false. The UI is hidden only if all five
                // capabilities were read, the config asks to hide it and setCapability succeeds;
                // any failure brings back the modal scanner dialog so the user can set things by
                // hand.
                uiflags = (isCapabilityAvailable() && config.HideScannerUI ? TwainUserInterfaceFlags.None : TwainUserInterfaceFlags.Show | TwainUserInterfaceFlags.Modal);

                try
                {
                    // Runs even when the UI will be shown, so the dialog opens with the configured
                    // values already set.
                    b = setCapability(); //setCapabilty of scanner
                    if (!b)
                    {
                        uiflags = TwainUserInterfaceFlags.Show | TwainUserInterfaceFlags.Modal;
                    }
                }
                catch
                {
                    uiflags = TwainUserInterfaceFlags.Show | TwainUserInterfaceFlags.Modal;
                }

                // Pages arrive through twainSession_AcquirePage.
                twainSession.Acquire(uiflags); //start scanning
            }
            catch (TwainException tx)
            {
                // A user cancel is expected and left out of the error log.
                b = tx.Code == TwainExceptionCode.Cancel;
                if (!b)
                    logError(tx, "Scan TwainException");
            }
            catch (Exception ex)
            {
                logError(ex, "Scan Exception");
            }
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// The counter rises before saving, so the first page is number 1, and a page whose save
        /// throws still uses up its number. The callback fires only after a successful save.
        /// </summary>
        private void twainSession_AcquirePage(object sender, TwainAcquirePageEventArgs e)
        {
            try
            {
                if (e.Image != null)
                {
                    // The using block disposes the page image once it has been written.
                    using (IRasterImage image = e.Image)
                    {
                        pageCounter++;
                        // The file is DataPath\{page}{fileTemplate}, joined by Path.Combine so GDI+
                        // gets a real path. For example, page 3 with a
                        // template of "_scan.tif" becomes "3_scan.tif". A null template leaves
                        // only the number.
                        e.Image.ConvertToGdiPlusImage().Save(System.IO.Path.Combine(config.DataPath, pageCounter + fileTemplate), System.Drawing.Imaging.ImageFormat.Tiff);
                        if (progressCallback != null)
                            progressCallback(pageCounter);
                    }
                }
            }
            catch (TwainException tx)
            {
                logError(tx, string.Format("TwainException ({0})", tx.Code.ToString()));
            }
            catch (Exception ex)
            {
                logError(ex, "AcquirePage Exception");
            }
            finally
            {
                // Pumps pending window messages after every page, whether or not it saved.
                System.Windows.Forms.Application.DoEvents();
            }
        }

        #endregion

        #region Private Methods

        private void init()
        {
            // A missing key leaves the template null, so files are named by page number alone.
            fileTemplate = System.Configuration.ConfigurationSettings.AppSettings["ImageFileTemplate"];
            imageResolution = Convert.ToInt32(System.Configuration.ConfigurationSettings.AppSettings["ImageResolution"]);
            twainCap = new TwainCapability[TW_CAP_MAXCOUNT];
        }

        /// <summary>
        /// Creates the session and subscribes the page handler only once; a session that already
        /// exists is shut down and started again, keeping its subscription. The counter is reset
        /// even when TWAIN is unavailable and false is returned. Non-TWAIN exceptions are rewrapped
        /// with their message only.
        /// </summary>
        private bool twainSessionStartUp()
        {
            pageCounter = 0;

            try
            {
                if (TwainSession.IsAvailable(owner))
                {
                    if (twainSession == null)
                    {
                        twainSession = new TwainSession();
                        twainSession.AcquirePage += new TwainAcquirePageEventHandler(twainSession_AcquirePage);
                    }
                    else
                    {
                        twainSession.Shutdown();
                    }

                    twainSession.Startup(
                        owner,
                        System.Windows.Forms.Application.CompanyName,
                        System.Windows.Forms.Application.ProductName,
                        System.Windows.Forms.Application.ProductVersion,
                        System.Windows.Forms.Application.ProductName
                        );

                    return true;
                }

            }
            catch (TwainException tex)
            {
                throw new ApplicationException(string.Format("Twain Error ({0}): {1}\n\n",
                    tex.Code.ToString(),
                    tex.Message));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// The finally block always unsubscribes and drops the session, even when Shutdown throws,
        /// so the next start-up builds a fresh one. Removing a new delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        private void twainSessionShutdown()
        {
            try
            {
                if (twainSession != null)
                    twainSession.Shutdown();
            }
            catch (TwainException tex)
            {
                throw new ApplicationException(string.Format("Twain Error ({0}): {1}\n\n",
                    tex.Code.ToString(),
                    tex.Message));
            }
            catch (Exception ex)
            {
                throw new ApplicationException(ex.Message);
            }
            finally
            {
                if (twainSession != null)
                    twainSession.AcquirePage -= new TwainAcquirePageEventHandler(twainSession_AcquirePage);
                twainSession = null;
            }
        }

        /// <summary>
        /// Returns true only if all five reads succeed and are non-null. A throw partway through
        /// leaves the later slots holding values from an earlier scan, or null. The feeder read is
        /// separate so that its failure cannot change the result.
        /// </summary>
        private bool isCapabilityAvailable()
        {
            bool available = false;

            try
            {
                //CapXResolution
                twainCap[TW_CAP_XRESOLUTION_INDEX] = twainSession.GetCapability(TwainCapabilityType.ImageXResolution, TwainGetCapabilityMode.GetCurrent);
                twainCap[TW_CAP_YRESOLUTION_INDEX] = twainSession.GetCapability(TwainCapabilityType.ImageYResolution, TwainGetCapabilityMode.GetCurrent);
                twainCap[TW_CAP_UNIT_INDEX] = twainSession.GetCapability(TwainCapabilityType.ImageUnits, TwainGetCapabilityMode.GetCurrent);
                twainCap[TW_CAP_PIXELTYPE_INDEX] = twainSession.GetCapability(TwainCapabilityType.ImagePixelType, TwainGetCapabilityMode.GetCurrent);
                twainCap[TW_CAP_SUPPORTED_SIZE] = twainSession.GetCapability(TwainCapabilityType.ImageSupportedSizes, TwainGetCapabilityMode.GetCurrent);

                available = twainCap[TW_CAP_XRESOLUTION_INDEX] != null &&
                    twainCap[TW_CAP_YRESOLUTION_INDEX] != null &&
                    twainCap[TW_CAP_UNIT_INDEX] != null &&
                    twainCap[TW_CAP_PIXELTYPE_INDEX] != null &&
                    twainCap[TW_CAP_SUPPORTED_SIZE] != null;
            }
            catch { }

            try
            {
                twainCap[TW_CAP_FEEDERLOADED_INDEX] = twainSession.GetCapability(TwainCapabilityType.FeederLoaded, TwainGetCapabilityMode.GetValues);
            }
            catch { }

            return available;
        }

        /// <summary>
        /// Scales the target resolution to the order of the scanner's current value: below 10 it is
        /// divided by 100, below 100 by 10, otherwise used as is. Example with ImageResolution 300:
        /// current 2 gives 3, current 72 gives 30, current 200 gives 300. Any failure logs and
        /// returns false, and settings already sent stay applied.
        /// </summary>
        private bool setCapability()
        {
            TwainCapability capability;

            try
            {
                capability = twainCap[TW_CAP_XRESOLUTION_INDEX];
                if (float.Parse(twainCap[TW_CAP_XRESOLUTION_INDEX].OneValue.Value.ToString()) < 10)
                {
                    capability.OneValue.Value = imageResolution / 100F;
                }
                else if (float.Parse(twainCap[TW_CAP_XRESOLUTION_INDEX].OneValue.Value.ToString()) < 100)
                {
                    capability.OneValue.Value = imageResolution / 10F;
                }
                else
                {
                    capability.OneValue.Value = (float)imageResolution;
                }

                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);

                // The Y resolution follows the same rule, judged by its own current value.
                capability = twainCap[TW_CAP_YRESOLUTION_INDEX];
                if (float.Parse(twainCap[TW_CAP_YRESOLUTION_INDEX].OneValue.Value.ToString()) < 10)
                {
                    capability.OneValue.Value = imageResolution / 100F;
                }
                else if (float.Parse(twainCap[TW_CAP_YRESOLUTION_INDEX].OneValue.Value.ToString()) < 100)
                {
                    capability.OneValue.Value = imageResolution / 10F;
                }
                else
                {
                    capability.OneValue.Value = (float)imageResolution;
                }
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);

                capability = twainCap[TW_CAP_UNIT_INDEX];
                capability.OneValue.Value = TwainCapabilityValue.UnitPixels; //TWUN_PIXELS
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);

                capability = twainCap[TW_CAP_PIXELTYPE_INDEX];
                capability.OneValue.Value = TwainCapabilityValue.PixelTypeBW; //TWPT_BW
                twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);

                // For other paper formats the scanner's current supported size is kept.
                if (config.PaperSize == PaperFormat.Legal)
                {
                    capability = twainCap[TW_CAP_SUPPORTED_SIZE];
                    capability.OneValue.Value = TwainCapabilityValue.SupportedSizeUSLegal; //TWSS_USLEGAL
                    twainSession.SetCapability(capability, TwainSetCapabilityMode.Set);
                }

                return true;
            }
            catch (TwainException tex)
            {
                logError(tex, tex.ToString());
            }
            catch (Exception ex)
            {
                logError(ex, "setCapability");
            }

            return false;
        }

        /// <summary>
        /// Builds a new ErrorLog from the configuration for each error.
        /// </summary>
        private void logError(Exception ex, string tag)
        {
            ErrorLog err = new ErrorLog(config);
            err.Add(ex, tag);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// If the shutdown throws, the exception leaves before isDisposed is set, so a later
        /// Dispose tries again. The finalizer path, with disposing false, only marks the object
        /// disposed.
        /// </summary>
        protected virtual void dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    if (twainSession != null)
                    {
                        twainSessionShutdown();
                        twainSession = null;
                    }

                    owner = null;
                }

            }
            isDisposed = true;
        }

        #endregion

    }
}
