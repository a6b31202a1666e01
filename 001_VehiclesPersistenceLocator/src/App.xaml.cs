/*
 * Finds the game's base folder, reads the saved-vehicles folder from the mod's ini file and fixes
 * the thumbnails folder, then loads every save file into per-character, per-type observable lists
 * that the main window's views bind to. The constructor resolves these paths, shuts the app down
 * when one is missing, and starts a file watcher on each of the four character folders. The
 * Startup handler shows a splash window while a BackgroundWorker copies the thumbnails, fills and
 * binds the lists and creates empty renaming files. Watcher events then re-read a save file,
 * retrying while it is still locked, and add, update or remove the matching vehicle on the UI
 * thread. Renames are kept in one XML file per character and applied by ID whenever a save is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Threading;

namespace VehiclesPersistenceLocator
{
    public partial class App : Application
    {
        #region definition of Fields

        /// <summary>
        /// Working folder under the local application data Temp folder; it holds the thumbnail
        /// copies and the vh.txt file written on double-click.
        /// </summary>
        private string _temp_working_directory_path;
        /// <summary>
        /// Subfolder of the working folder. The startup load reads thumbnails from these copies,
        /// while watcher events read from the original thumbnails folder.
        /// </summary>
        private string _temp_thumbs_directory_path;
        /// <summary>
        /// Shared by the startup load and every watcher handler: it holds each character's five
        /// type lists and the vehicle counts that are recomputed after each add or remove.
        /// </summary>
        private  LocatorHeart _locatorHeart;

        // The Gta5 base folder path
        private string _gta5_base_folder_path;

        // Path to 'Saved Cars' directory
        private string _saved_vehicles_folder_path;

        // Path to 'Thumbnails" directory
        private string _saved_captures_folder_path;

        // watchers for saves safety
        private FileSystemWatcher _franklinWatcher, _michaelWatcher, _trevorWatcher, _othersWatcher;

        // to update Splash screen
        private BackgroundWorker _splashWorker;
        /// <summary>
        /// Shown from Startup until the background load ends; ProgressChanged writes status lines
        /// into it and RunWorkerCompleted closes it.
        /// </summary>
        private StartupPathSet splash;
        /// <summary>
        /// Built on the UI thread in Startup before the load starts, so the worker can reach its
        /// views, and shown only when the load succeeds.
        /// </summary>
        private MainWindow MyMainWindow;

        #endregion



        /// <summary>
        /// Fills lpExeName with the full path of the process's executable. lpdwSize goes in as the
        /// buffer size in characters and comes back as the length written; flag 0 asks for a Win32
        /// path rather than a native device path.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool QueryFullProcessImageName([In] IntPtr hProcess, [In] int dwFlags, [Out] StringBuilder lpExeName, ref int lpdwSize);

        /// <summary>
        /// Each failure below shows a message, calls Shutdown and returns. The return is what stops
        /// the rest of the constructor, since Shutdown itself comes back to the caller. The Startup
        /// and Exit handlers are hooked last, so a run that fails here never reaches the load.
        /// </summary>
        public App()
        {
            
            // An empty base-folder setting asks for detection from the running process; any other
            // value is taken as a folder to check.
            if (ConfigurationManager.AppSettings["GTA5_HOME"] == ""){
                // Attempt to retrieve the Gta5 base folder path by retrieving the path of the running Gta5 process
                string gta5_base_dir = GetGta5BaseFolder();

                // Check if Gta5 bse folder is not null
                if (gta5_base_dir != null)
                {
                    // Check if the path to Vehicles persistence is valid
                    if (File.Exists(string.Format("{0}\\GTA5.exe", gta5_base_dir)))
                    {
                        // Seems okay !
                        _gta5_base_folder_path = gta5_base_dir;

                        // Next, save the _gta5_base_folder_path to the configuration file
                        Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                        // The setting key must already be present in the config file for this
                        // assignment to find it. Saving the detected folder means the next start
                        // takes the configured branch and no longer needs the process to be
                        // running. Modified mode writes only the settings that changed.
                        config.AppSettings.Settings["GTA5_HOME"].Value = _gta5_base_folder_path;
                        config.Save(ConfigurationSaveMode.Modified);
                    }
                    else
                    {
                        // Could not determine Gta5 Base Folder
                        MessageBox.Show("Unable to determine Gta5 base Folder", "Gta5 Base Folder Issue",
                            MessageBoxButton.OK, MessageBoxImage.Hand);

                        // Shuting app down
                        this.Shutdown();

                        // Nothing more to do, just return !
                        return;
                    }
                }
                else
                {
                    // Detection gives null when no process by that name runs or its path can't be
                    // read, so the setting then has to be filled in by hand.
                    MessageBox.Show("Couldn't find Gta5 base folder..." +
                                    "Either GTA5 is not running or the path is not set..." +
                                    "\n" +
                                    "Must be set in the configuration file",
                        "Gta5 Base Folder Issue");

                    // Shuting app down
                    this.Shutdown();

                    // Nothing more to do, just return !
                    return;
                }
            }

            // The gta5 base folder path has been manually set up...
            else
            {
                string gta5_base_dir = ConfigurationManager.AppSettings["GTA5_HOME"];

                // A configured folder is accepted only if the executable sits directly in it.
                if (File.Exists(string.Format("{0}\\GTA5.exe", gta5_base_dir)))
                    _gta5_base_folder_path = gta5_base_dir;

                else
                {
                    MessageBox.Show("The Gta5 base folder path in the configuration file seems wrong!", "Gta5 Base Folder Issue",
                            MessageBoxButton.OK, MessageBoxImage.Hand);

                    // Shuting app down
                    this.Shutdown();

                    // Nothing more to do, just return !
                    return;
                }
            }




            /* IMPORTANT
             * saved vehicles directory's path is read from the 'SAVESDIR' entry of the ini file in 'scripts\VehiclesPersistence'
             */

            // Retrieve saved vehicles base directory absolute path
            _saved_vehicles_folder_path = this._gta5_base_folder_path != null ? RetrieveSavedVehiclesDirPath(this._gta5_base_folder_path) : null;


            /* IMPORTANT
             * We use vehicles thumbnails from the following directory path
             * *****gta5_base_folder****\scripts\VehiclesPersistence\Thumbnails
             */

            _saved_captures_folder_path = this._gta5_base_folder_path != null ?
                this._gta5_base_folder_path + "\\scripts\\VehiclesPersistence\\Thumbnails" : null;



            // LocatorHeart initialization
            _locatorHeart = new LocatorHeart();


            // A working directory for temporary files (where we store duplicated images/thumbs)
            _temp_working_directory_path =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\Vlocforg";
            // CreateDirectory makes every missing parent, so the single call on the thumbs path
            // creates both the working folder and its thumbs subfolder.
            _temp_thumbs_directory_path = _temp_working_directory_path + "\\thumbs";
            // Only a missing working folder triggers creation; an existing one is reused, and the
            // startup copy overwrites its old thumbnail copies.
            if (!Directory.Exists(_temp_working_directory_path))
            {
                try
                {
                    // Create working dir
                    Directory.CreateDirectory(_temp_thumbs_directory_path);
                }
                catch (Exception)
                {
                    // Any failure to create the folders ends the app here, before any watcher is
                    // set.
                    MessageBox.Show("Unable to create working directory", "Directory Creation Error",
                        MessageBoxButton.OK, MessageBoxImage.Hand);

                    // Shuting app down
                    this.Shutdown();

                    // Nothing more to do, just return !
                    return;
                }
            }
             



            // Creating a FileSystemWatcher object to monitor 'save' directory for any changes

            // SAVESDIR absent, empty or naming no folder leaves nothing to watch
            if (!Directory.Exists(this._saved_vehicles_folder_path))
            {
                // Directory.Exists is false for null and empty strings too, so a missing ini file,
                // a missing SAVESDIR line and an empty value all end here.
                MessageBox.Show("The saved vehicles folder (SAVESDIR in scripts\\VehiclesPersistence\\VehiclesPersistence.ini) is not set or not found", "Saved Vehicles Folder Issue",
                    MessageBoxButton.OK, MessageBoxImage.Hand);

                // Shuting app down
                this.Shutdown();

                // Nothing more to do, just return !
                return;
            }

            // A character's folder is made, as the mod makes it, when it is missing, so each
            // watcher and list below has a folder to read. A folder already there is kept.
            Directory.CreateDirectory(this._saved_vehicles_folder_path + "\\Franklin");
            Directory.CreateDirectory(this._saved_vehicles_folder_path + "\\Michael");
            Directory.CreateDirectory(this._saved_vehicles_folder_path + "\\Trevor");
            Directory.CreateDirectory(this._saved_vehicles_folder_path + "\\Others");

            // One snapshot of subfolders is searched for each character below; all four exist by
            // now, so each search finds its folder.
            DirectoryInfo saved_veh_dir_info = new DirectoryInfo(this._saved_vehicles_folder_path);


            // -----Franklin-----
            _franklinWatcher = new FileSystemWatcher();

            foreach (DirectoryInfo dirInfo in saved_veh_dir_info.GetDirectories())
            {
                // The folder is matched ignoring case, and the watcher takes the name as it
                // appears on disk, e.g. an existing "FRANKLIN" folder rather than the spelling
                // used in CreateDirectory.
                if (string.Equals(dirInfo.Name, "franklin", StringComparison.InvariantCultureIgnoreCase))
                {
                    _franklinWatcher.Path = dirInfo.FullName;
                    break;
                }
            }
            // Path has to be set before this line, because enabling a watcher that has no path
            // throws. With the default filter and no subfolder watching it reports every file in
            // that one folder, and its events arrive on pool threads, which is why the handlers
            // route list changes through the Dispatcher.
            _franklinWatcher.EnableRaisingEvents = true;
            

            // event handlers
            _franklinWatcher.Created += _Watcher_Created;
            // The same three handlers serve all four watchers; each works out the character from
            // the event's full path.
            _franklinWatcher.Changed += _Watcher_Changed;
            _franklinWatcher.Deleted += _Watcher_Deleted;



            // -----Michael-----
            _michaelWatcher = new FileSystemWatcher();


            foreach (DirectoryInfo dirInfo in saved_veh_dir_info.GetDirectories())
            {
                if (string.Equals(dirInfo.Name, "michael", StringComparison.InvariantCultureIgnoreCase))
                {
                    _michaelWatcher.Path = dirInfo.FullName;
                    break;
                }
            }
            _michaelWatcher.EnableRaisingEvents = true;

            // event handlers
            _michaelWatcher.Created += _Watcher_Created;
            _michaelWatcher.Changed += _Watcher_Changed;
            _michaelWatcher.Deleted += _Watcher_Deleted;

            // -----Trevor-----
            _trevorWatcher = new FileSystemWatcher();

            foreach (DirectoryInfo dirInfo in saved_veh_dir_info.GetDirectories())
            {
                if (string.Equals(dirInfo.Name, "trevor", StringComparison.InvariantCultureIgnoreCase))
                {
                    _trevorWatcher.Path = dirInfo.FullName;
                    break;
                }
            }
            _trevorWatcher.EnableRaisingEvents = true;

            // event handlers
            _trevorWatcher.Created += _Watcher_Created;
            _trevorWatcher.Changed += _Watcher_Changed;
            _trevorWatcher.Deleted += _Watcher_Deleted;

            // -----Others-----
            _othersWatcher = new FileSystemWatcher();

            foreach (DirectoryInfo dirInfo in saved_veh_dir_info.GetDirectories())
            {
                if (string.Equals(dirInfo.Name, "others", StringComparison.InvariantCultureIgnoreCase))
                {
                    _othersWatcher.Path = dirInfo.FullName;
                    break;
                }
            }
            _othersWatcher.EnableRaisingEvents = true;

            // event handlers
            _othersWatcher.Created += _Watcher_Created;
            _othersWatcher.Changed += _Watcher_Changed;
            _othersWatcher.Deleted += _Watcher_Deleted;


            // Event handler to allow opening apps (windows) and let them act upon
            this.Startup += new StartupEventHandler(App_Startup);

            // Startup fires after the constructor returns, once the app starts running, so the
            // splash and the load happen only when the constructor got this far.
            this.Exit += App_Exit;
        }

        /// <summary>
        /// Runs on the UI thread. It shows the splash, builds the main window there because its
        /// controls must belong to that thread, and hands the window to a BackgroundWorker so the
        /// file loading doesn't block the splash from updating.
        /// </summary>
        private void App_Startup(object sender, StartupEventArgs e)
        {

            // Show startup paths window
            this.splash = new StartupPathSet();
            this.splash.Show();

            /* The following must be initialized here
             * cause its initialization triggers the whole UI setup
             * So we need the splash window to be done before this
             */
            MyMainWindow = new MainWindow();

            // A background worker for updating splash worker
            _splashWorker = new BackgroundWorker();
            _splashWorker.DoWork += _splashWorker_DoWork;
            _splashWorker.ProgressChanged += _splashWorker_ProgressChanged;
            _splashWorker.RunWorkerCompleted += _splashWorker_RunWorkerCompleted;
            _splashWorker.WorkerReportsProgress = true;
            // The window goes in as the worker's argument; DoWork reads it back from e.Argument.
            _splashWorker.RunWorkerAsync(MyMainWindow);
        }

        // Updates StartupPathSet window based on Background worker
        private void _splashWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Making sure the splash window is closed
            this.splash.Close();

            // A failure in DoWork leaves the lists partly filled, so the main window isn't shown
            if (e.Error != null)
            {
                // e.Error holds the exception that escaped DoWork, for example from a save file
                // that lacks a required element; its message is shown before shutdown.
                MessageBox.Show("Unable to load the saved vehicles\n" + e.Error.Message, "Loading Error",
                    MessageBoxButton.OK, MessageBoxImage.Hand);

                // Shuting app down
                this.Shutdown();

                // Nothing more to do, just return !
                return;
            }

            // The splash was the first window opened, so Application.MainWindow pointed at it.
            // Setting it here makes the rename dialog's Owner and the tab lookup in
            // UpdateXmlFileAfterRenaming use the main window.
            this.MainWindow = MyMainWindow;

            MyMainWindow.Show();
        }

        /// <summary>
        /// Runs on the UI thread, since the worker was started there. UserState is the status text
        /// passed to ReportProgress; the percentage, 0 in every call here, is ignored.
        /// </summary>
        private void _splashWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
             
            this.splash.ReportString = e.UserState.ToString();
        }

        /// <summary>
        /// Runs on a pool thread. It copies the thumbnails, then for each character in turn fills
        /// that character's lists from its save files, stores the count and binds the lists to its
        /// view, and finally makes sure each renaming file exists. Each step's status line goes to
        /// the splash through ReportProgress.
        /// </summary>
        private void _splashWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            MainWindow window = (MainWindow)e.Argument;


            _splashWorker.ReportProgress(0, "Temp folder initialization...");
             
            // Only top-level files are copied, one by one; the overwrite flag refreshes copies
            // left from an earlier run.
            DirectoryInfo thumbs_dir_info = new DirectoryInfo(this._saved_captures_folder_path);
            foreach (FileInfo thumb in thumbs_dir_info.GetFiles())
            {
                try
                {
                    // copy a file into target directory for the first time...
                    File.Copy(thumb.FullName, this._temp_thumbs_directory_path + string.Format("\\{0}", thumb.Name),
                        true);
                }
                catch (Exception)
                {
                    // This runs on the worker thread, so Shutdown is sent to the UI thread through
                    // Dispatcher.Invoke, because the Application object belongs to that thread.
                    MessageBox.Show("Unable to perform a file copy operation\nmake sur you have high privileges or\ncontact the mod developer"
                        , "File Copy Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                    // Shuting app down, on the UI thread that owns the app
                    this.Dispatcher.Invoke(() => this.Shutdown());

                    // Nothing more to do, just return !
                    return;
                }
            }




            
            this._splashWorker.ReportProgress(0, "Initializing Franklin's Collections...");

            /*
             * ------------------------------------- Franklin section -------------------------------------
             */

            int franklinsCount;
            // Each call fills the lists on this thread, then binds them on the UI thread. The out
            // count is the sum of the five lists; for example, 3 cars and 2 boats give 5.
            ConfigureWorkingCollections(window.FranklinView, _locatorHeart.FranklinsVehicles, "franklin", out franklinsCount);
            _locatorHeart.FranklinsVehiclesCount = franklinsCount;


            this._splashWorker.ReportProgress(0, "Initializing Michael's Collections...");

            /*
             * ------------------------------------- Michael section -------------------------------------
             */

            int michaelsCount;
            ConfigureWorkingCollections(window.MichaelView, _locatorHeart.MichaelsVehicles, "michael", out michaelsCount);
            _locatorHeart.MichaelsVehiclesCount = michaelsCount;


            this._splashWorker.ReportProgress(0, "Initializing Trevor's Collections...");

            /*
             *  ------------------------------------- Trevor section -------------------------------------
             */
            int trevorsCount;
            ConfigureWorkingCollections(window.TrevorView, _locatorHeart.TrevorsVehicles, "trevor", out trevorsCount);
            _locatorHeart.TrevorsVehiclesCount = trevorsCount;


            this._splashWorker.ReportProgress(0, "Initializing the remaining Collections...");

            /*
             * ------------------------------------- Others section -------------------------------------
             */
            int othersCount;
            ConfigureWorkingCollections(window.OthersView, _locatorHeart.OthersVehicles, "others", out othersCount);
            _locatorHeart.OthersVehiclesCount = othersCount;


            this._splashWorker.ReportProgress(0, "Verifying Xml Files...");

            /*
             * Xml section - Verifying whether the Renamings.xml file exists or not...
             */ Thread.Sleep(250);
              // The renaming files live in the current directory. A missing one is created with an
              // empty Renamings root so later reads and appends have a document to work on; an
              // existing one is left as it is.
              if(!File.Exists(Path.Combine(Environment.CurrentDirectory, "FranklinsRenamings.xml")))
            {
                XmlDocument doc = new XmlDocument();
                // The XML declaration becomes the document's first child and Renamings its last,
                // which is the node UpdateXmlFileAfterRenaming appends to.
                doc.LoadXml(
                    "<?xml version='1.0' encoding='UTF-8'?>" +
                    "<Renamings xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>" +
                    "</Renamings>"
                );
                doc.Save(Path.Combine(Environment.CurrentDirectory, "FranklinsRenamings.xml"));
            }

            if (!File.Exists(Path.Combine(Environment.CurrentDirectory, "MichaelsRenamings.xml")))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(
                    "<?xml version='1.0' encoding='UTF-8'?>" +
                    "<Renamings xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>" +
                    "</Renamings>"
                );
                doc.Save(Path.Combine(Environment.CurrentDirectory, "MichaelsRenamings.xml"));
            }

            if (!File.Exists(Path.Combine(Environment.CurrentDirectory, "TrevorsRenamings.xml")))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(
                    "<?xml version='1.0' encoding='UTF-8'?>" +
                    "<Renamings xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>" +
                    "</Renamings>"
                );
                doc.Save(Path.Combine(Environment.CurrentDirectory, "TrevorsRenamings.xml"));
            }

            if (!File.Exists(Path.Combine(Environment.CurrentDirectory, "OthersRenamings.xml")))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(
                    "<?xml version='1.0' encoding='UTF-8'?>" +
                    "<Renamings xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>" +
                    "</Renamings>"
                );
                doc.Save(Path.Combine(Environment.CurrentDirectory, "OthersRenamings.xml"));
            }
        }

        #region public properties

        /// <summary>
        /// Null when the constructor stopped before creating the store.
        /// </summary>
        public LocatorHeart AppLocatorHeart
        {
            get { return _locatorHeart; }
        }

        /// <summary>
        /// Null when the constructor stopped before a valid folder was found.
        /// </summary>
        public string Gta5BaseFolderPath
        {
            get { return _gta5_base_folder_path; }
        }

        /// <summary>
        /// Null when the ini file or its SAVESDIR line is absent, and empty when the value is
        /// empty; the app shuts down in both cases.
        /// </summary>
        public string SavedVehiclesBaseDirectoryPath
        {
            get { return _saved_vehicles_folder_path; }
        }

        /// <summary>
        /// Always the base folder plus the fixed thumbnails subpath; DoWork lists its files, so the
        /// folder has to exist by then.
        /// </summary>
        public string SavedVehiclesThumbnailsDirectoryPath
        {
            get { return _saved_captures_folder_path; }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Takes the first process with that name, asks Windows for its executable path and cuts
        /// off the trailing backslash and file name. The cut goes by length only: the removed
        /// suffix is 9 characters, so a 30-character path keeps its first 21 whatever the case of
        /// the name. Returns null when no such process runs or the query fails.
        /// </summary>
        private string GetGta5BaseFolder()
        {
            // return running gta5's path
            Process[] procs = Process.GetProcessesByName("Gta5");

            Process proc = procs.Length > 0 ? procs[0] : null;

            if (proc != null)
            {
                // The size is counted in characters; on success the call sets it to the path
                // length, while the code goes by sb.Length instead.
                int capacity = 512;
                StringBuilder sb = new StringBuilder(capacity);
                if (QueryFullProcessImageName(proc.Handle, 0, sb, ref capacity))
                {
                    return sb.Remove(sb.Length - "\\Gta5.exe".Length, "\\Gta5.exe".Length).ToString();
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns the saved-vehicles directory read from VehiclesPersistence.ini, or null when the
        /// ini file or its SAVESDIR line is absent, and empty when its value is.
        /// </summary>
        private string RetrieveSavedVehiclesDirPath(string p_gta5_base_dir)
        {
            // The ini file is looked for only in the mod's scripts subfolder; without that folder
            // the result is null.
            string vp_path = p_gta5_base_dir + "\\scripts\\VehiclesPersistence";

            if (!Directory.Exists(vp_path))
                return null;

            DirectoryInfo vp_dirInfo = new DirectoryInfo(vp_path);

            string savesdir = null;
            // We have to retrieve the 'SAVESDIR' variable from the 'VehiclesPersistence.ini' file
            foreach (FileInfo fileInfo in vp_dirInfo.GetFiles())
            {
                // search for matching ini file...
                if (fileInfo.Name == "VehiclesPersistence.ini")
                {
                    // The file name match is exact and case-sensitive. A line counts only if its
                    // very first text is SAVESDIR, so an indented line is skipped, while a line
                    // such as SAVESDIR_OLD=... also counts.
                    IEnumerable<string> matchingStrings =
                        File.ReadAllLines(fileInfo.FullName).Where(str => str.StartsWith("SAVESDIR"));

                    // found...
                    if (matchingStrings.Any())
                    {
                        // Only the first line starting with SAVESDIR is used, and the text after
                        // the first '=' is taken. For example, "SAVESDIR=D:\Saves" gives
                        // "D:\Saves". A line with nothing after '=' gives an empty value, and a
                        // later '=' stays in the path.
                        savesdir = matchingStrings.FirstOrDefault().Split(new char[] { '=' }, 2)[1];
                        // Stops the file scan once a value is found.
                        break;
                    }
                }
            }

            // otherwise it will remain null...

            return savesdir;
        }

        /// <summary>
        /// Takes xml file path and returns it as a new GtaVirtualVehicle
        /// </summary>
        /// <param name="p_XmlfilePath"></param>
        /// <returns></returns>
        public static GtaVirtualVehicle GenerateGtaVirtualVehicleFromXmlFile(string p_XmlfilePath, string p_thumbsPath, string p_char_name)
        {
            // Pauses 300 ms before each read. During startup this runs once per save file, so 40
            // saves add 12 seconds; in ReadSaveOnceWritten it spaces the retries.
            Thread.Sleep(300);
            // The stream is opened with FileShare.Read, so the open fails with a sharing violation
            // while another process holds the file open for writing, which is exactly the error
            // ReadSaveOnceWritten retries on. The document itself is loaded by path while this
            // stream stays open.
            using (FileStream stream = new FileStream(p_XmlfilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(p_XmlfilePath);

                // The root must be a GtaVirtualVehicle element with ID, PositionX, PositionY,
                // PositionZ and VehicleType children, plus VehicleName unless the ID has been
                // renamed; reading InnerText of a missing one throws. SaveZone alone is optional.
                XmlNode root = doc["GtaVirtualVehicle"];
                GtaVirtualVehicle gvv = new GtaVirtualVehicle();

                Dictionary<long, string> renamingDictionnary = new Dictionary<long, string>();

                // Picks the character's renaming file. An unknown character name leaves the
                // dictionary empty, so no rename applies.
                switch (p_char_name.ToLower())
                {
                    case "franklin":
                        renamingDictionnary =
                            Renamer.GetDataFromXml(Path.Combine(Environment.CurrentDirectory, "FranklinsRenamings.xml"));
                        break;

                    case "michael":
                        renamingDictionnary =
                            Renamer.GetDataFromXml(Path.Combine(Environment.CurrentDirectory, "MichaelsRenamings.xml"));
                        break;

                    case "trevor":
                        renamingDictionnary =
                            Renamer.GetDataFromXml(Path.Combine(Environment.CurrentDirectory, "TrevorsRenamings.xml"));
                        break;

                    case "others":
                        renamingDictionnary =
                            Renamer.GetDataFromXml(Path.Combine(Environment.CurrentDirectory, "OthersRenamings.xml"));
                        break;
                }


                // The rename map is keyed by ID; e.g. an entry for 1234 shows its saved name
                // instead of the file's VehicleName.
                gvv.ID = long.Parse(root["ID"].InnerText);
                gvv.Name = (renamingDictionnary != null && renamingDictionnary.ContainsKey(gvv.ID))
                    ? renamingDictionnary[gvv.ID]
                    : root["VehicleName"].InnerText;

                // float.Parse reads with the current culture's number format.
                gvv.PositionX = float.Parse(root["PositionX"].InnerText);
                gvv.PositionY = float.Parse(root["PositionY"].InnerText);
                gvv.PositionZ = float.Parse(root["PositionZ"].InnerText);

                gvv.Location = (root["SaveZone"] != null) ? root["SaveZone"].InnerText : "Unknown Yet";


                //VehicleType
                string vehType = root["VehicleType"].InnerText;
                // The name test comes first, is case-sensitive and uses the possibly renamed name,
                // so a vehicle renamed to "MY TRAILER" is filed as a trailer whatever its
                // VehicleType. The type text is compared ignoring case; any value other than the
                // three listed gives Car.
                if (gvv.Name.Contains("TRAILER"))
                    gvv.VehicleType = TypeOfVehicle.Trailer;

                else if (string.Equals(vehType, "helicopters", StringComparison.OrdinalIgnoreCase))
                    gvv.VehicleType = TypeOfVehicle.Helicopter;

                else if (string.Equals(vehType, "planes", StringComparison.OrdinalIgnoreCase))
                    gvv.VehicleType = TypeOfVehicle.Plane;

                else if (string.Equals(vehType, "boats", StringComparison.OrdinalIgnoreCase))
                    gvv.VehicleType = TypeOfVehicle.Boat;

                else
                    gvv.VehicleType = TypeOfVehicle.Car;


                // Every file in the thumbnails folder is scanned. A file whose name contains the
                // ID as text sets the image path, and the last such file wins; until one is found,
                // a non-matching file sets the type's placeholder, which a later match replaces.
                // For ID 222 with files 111.jpg then 222.jpg, the first sets the placeholder and
                // the second the real path. The containment test also lets ID 22 match 222.jpg.
                DirectoryInfo dir = new DirectoryInfo(p_thumbsPath);

                if (dir.GetFiles().Length > 0)
                {
                    foreach (FileInfo file in dir.GetFiles())
                    {
                        if (file.Name.Contains(gvv.ID.ToString()))
                        {
                            gvv.ImageSourcePath = p_thumbsPath + string.Format("\\{0}", file.Name);
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(gvv.ImageSourcePath))
                            {
                                if (gvv.VehicleType == TypeOfVehicle.Car)
                                {
                                    // Placeholder paths are relative. The bound Image resolves
                                    // them as pack URIs against its view's XAML in src, where
                                    // the Images are embedded as resources.
                                    gvv.ImageSourcePath = @"Images\NotFound.jpg";
                                }
                                else if (gvv.VehicleType == TypeOfVehicle.Helicopter)
                                {
                                    gvv.ImageSourcePath = @"Images\HeliNotFound.jpg";
                                }
                                else if (gvv.VehicleType == TypeOfVehicle.Plane)
                                {
                                    gvv.ImageSourcePath = @"Images\PlaneNotFound.jpg";
                                }
                                else if (gvv.VehicleType == TypeOfVehicle.Boat)
                                {
                                    gvv.ImageSourcePath = @"Images\BoatNotFound.jpg";
                                }
                                else if (gvv.VehicleType == TypeOfVehicle.Trailer)
                                {
                                    gvv.ImageSourcePath = @"Images\TrailerNotFound.jpg";
                                }
                            }
                        }
                    }
                }

                else if (String.IsNullOrEmpty(gvv.ImageSourcePath))
                {
                    if (gvv.VehicleType == TypeOfVehicle.Car)
                    {
                        gvv.ImageSourcePath = @"Images\NotFound.jpg";
                    }
                    else if (gvv.VehicleType == TypeOfVehicle.Helicopter)
                    {
                        gvv.ImageSourcePath = @"Images\HeliNotFound.jpg";
                    }
                    else if (gvv.VehicleType == TypeOfVehicle.Plane)
                    {
                        gvv.ImageSourcePath = @"Images\PlaneNotFound.jpg";
                    }
                    else if (gvv.VehicleType == TypeOfVehicle.Boat)
                    {
                        gvv.ImageSourcePath = @"Images\BoatNotFound.jpg";
                    }
                    else if (gvv.VehicleType == TypeOfVehicle.Trailer)
                    {
                        gvv.ImageSourcePath = @"Images\TrailerNotFound.jpg";
                    }
                }

                renamingDictionnary = null;
                GC.Collect();

                return gvv;
            }
        }

        /// <summary>
        /// Returns the character's folder, matched ignoring case, or null when none matches. The
        /// returned DirectoryInfo is built from the given name rather than the name on disk;
        /// Windows paths ignore case, so both lead to the same folder.
        /// </summary>
        private DirectoryInfo GetCharacterSaveDirInfo(string p_save_directory, string p_char_name)
        {
            DirectoryInfo dir_info = new DirectoryInfo(p_save_directory);

            DirectoryInfo target_dirInfo = null;
            

            // search for character named (franklin, michael, trevor or others) dir
            foreach (DirectoryInfo dirInfo in dir_info.GetDirectories())
            {
                if (string.Equals(dirInfo.Name, p_char_name, StringComparison.InvariantCultureIgnoreCase))
                {
                    target_dirInfo = new DirectoryInfo(p_save_directory + string.Format("\\{0}", p_char_name));
                    break;
                }
            }

            return target_dirInfo;
        }
        /// <summary>
        /// Reads every file in the folder as a save, whatever its extension, and adds each vehicle
        /// to the list for its type. The dictionary must hold the five upper-case keys used below,
        /// or the indexer throws. No control is bound to these lists yet, which lets this run on
        /// the worker thread.
        /// </summary>
        private void FillObservableCollections(DirectoryInfo p_target_char_dir_info, Dictionary<string, ObservableCollection<GtaVirtualVehicle>> p_char_vehicles, string p_char_name)
        {
            // for the first time we gonna fill all the main observable collections...

            foreach (FileInfo fileInfo in p_target_char_dir_info.GetFiles())
            {
                GtaVirtualVehicle gvv = GenerateGtaVirtualVehicleFromXmlFile(fileInfo.FullName, _temp_thumbs_directory_path, p_char_name);

                switch (gvv.VehicleType)
                {
                    case TypeOfVehicle.Car:
                        p_char_vehicles["CARS"].Add(gvv);
                        break;

                    case TypeOfVehicle.Helicopter:
                        p_char_vehicles["HELICOPTERS"].Add(gvv);
                        break;

                    case TypeOfVehicle.Plane:
                        p_char_vehicles["PLANES"].Add(gvv);
                        break;

                    case TypeOfVehicle.Boat:
                        p_char_vehicles["BOATS"].Add(gvv);
                        break;

                    case TypeOfVehicle.Trailer:
                        p_char_vehicles["TRAILERS"].Add(gvv);
                        break;
                }
            }
        }
        /// <summary>
        /// Iterate through multiple observable collections and return an 'int'
        /// </summary>
        /// <param name="p_char_vhs"></param>
        private int GetCount(Dictionary<string, ObservableCollection<GtaVirtualVehicle>> p_char_vhs)
        {
            // Sums the list counts for one character; lists of 4, 1, 0, 2 and 0 give 7.
            int c = 0;
            foreach (ObservableCollection<GtaVirtualVehicle> collection in p_char_vhs.Values)
            {
                c += collection.Count;
            }

            return c;
        }

        // used just above when app starts for the first time to configure working Dictionaries
        private void ConfigureWorkingCollections(DataView p_char_view, Dictionary<string, ObservableCollection<GtaVirtualVehicle>> p_char_vhs, string p_char_name, out int p_vhs_count)
        {
            // grab target char dir info
            DirectoryInfo target_char_dir_info = GetCharacterSaveDirInfo(this._saved_vehicles_folder_path, p_char_name);
            // Runs on the worker thread. The slow file reading happens here, off the UI thread;
            // only the binding below goes through the Dispatcher, because the view's controls
            // belong to the UI thread.
            FillObservableCollections(target_char_dir_info, p_char_vhs, p_char_name);
            p_vhs_count = GetCount(p_char_vhs);

            // Each type's StackPanel gets the list as DataContext and its ListBox gets it as
            // ItemsSource, so later adds and removes on the list show up in the ListBox. Invoke
            // waits for the binding to finish before the worker moves on, and every ListBox shares
            // one double-click handler.
            this.Dispatcher.Invoke(() =>
            {
                #region Cars
                // Cars
                p_char_view.CarsStkp.DataContext = p_char_vhs["CARS"];
                p_char_view.CarsLbx.ItemsSource = p_char_vhs["CARS"];

                // Event handler for 'Cars's Listbox control
                p_char_view.CarsLbx.MouseDoubleClick += AllLbx_MouseDoubleClick;
                #endregion

                #region Helicopets
                // Helicopters
                p_char_view.HelisStkp.DataContext = p_char_vhs["HELICOPTERS"];
                p_char_view.HelisLbx.ItemsSource = p_char_vhs["HELICOPTERS"];

                // Event handler for 'Heli's Listbox control
                p_char_view.HelisLbx.MouseDoubleClick += AllLbx_MouseDoubleClick;
                #endregion

                #region Planes
                // Planes
                p_char_view.PlanesStkp.DataContext = p_char_vhs["PLANES"];
                p_char_view.PlanesLbx.ItemsSource = p_char_vhs["PLANES"];

                // Event handler for 'Plane's Listbox control
                p_char_view.PlanesLbx.MouseDoubleClick += AllLbx_MouseDoubleClick;
                #endregion

                #region Boats
                // Boats
                p_char_view.BoatsStkp.DataContext = p_char_vhs["BOATS"];
                p_char_view.BoatsLbx.ItemsSource = p_char_vhs["BOATS"];

                // Event handler for 'Boat's Listbox control
                p_char_view.BoatsLbx.MouseDoubleClick += AllLbx_MouseDoubleClick;
                #endregion

                #region Trailers
                // Trailers
                p_char_view.TrailersStkp.DataContext = p_char_vhs["TRAILERS"];
                p_char_view.TrailersLbx.ItemsSource = p_char_vhs["TRAILERS"];

                // Event handler for 'Trailer's Listbox control
                p_char_view.TrailersLbx.MouseDoubleClick += AllLbx_MouseDoubleClick;
                #endregion
            });
            GC.Collect();
        }

        /// <summary>
        /// Renaming thing...
        /// </summary>
        /// <param name="p_id"></param>
        /// <param name="p_new_name"></param>
        private void UpdateXmlFileAfterRenaming(long p_id, string p_new_name)
        {
            // The rename is filed under whichever tab is selected at that moment; any other index
            // stores nothing.
            int selectedIndex = ((MainWindow)this.MainWindow).MainTabControl.SelectedIndex;
            string path;

            // Tabs 0 to 3 are Franklin, Michael, Trevor and Others, each with its own file.
            switch (selectedIndex)
            {
                case 0:
                    path = "FranklinsRenamings.xml";
                    break;

                case 1:
                    path = "MichaelsRenamings.xml";
                    break;

                case 2:
                    path = "TrevorsRenamings.xml";
                    break;

                case 3:
                    path = "OthersRenamings.xml";
                    break;

                default:
                    return;
            }

            XmlDocument doc = new XmlDocument();
            // The bare file name resolves against the current directory, the same folder DoWork
            // created the files in.
            doc.Load(path);

            // SecurityElement.Escape turns quotes, apostrophes, ampersands and angle brackets into
            // entities, so a name such as Big "Red" becomes Big &quot;Red&quot; and stays inside
            // its attribute.
            string node = string.Format("<Renaming ID=\"{0}\" VehicleName=\"{1}\"/>", p_id.ToString(), SecurityElement.Escape(p_new_name));

            XmlNode lastChild = doc.LastChild;
            // Assigning InnerXml reparses the root's content with the new element appended. A
            // second rename of the same ID adds another element and leaves the first in place.
            lastChild.InnerXml += node + Environment.NewLine;

            doc.Save(path);
        }

        /// <summary>
        /// Takes a path as a parametter and gives back one of the predefined values...
        /// </summary>
        /// <param name="p_fullPath"></param>
        /// <returns></returns>
        private string GetCharNameFromFullPath(string p_fullPath)
        {
            string charPattern;

            // The whole path is searched, parent folders included, ignoring case under the current
            // culture, and the first name found in the order franklin, michael, trevor, others
            // wins. A path ending in \Trevor\12.xml gives trevor when neither earlier name occurs
            // anywhere in it; no match gives null.
            if (p_fullPath.IndexOf("franklin", StringComparison.CurrentCultureIgnoreCase) >= 0)
                charPattern = "franklin";

            else if (p_fullPath.IndexOf("michael", StringComparison.CurrentCultureIgnoreCase) >= 0)
                charPattern = "michael";

            else if (p_fullPath.IndexOf("trevor", StringComparison.CurrentCultureIgnoreCase) >= 0)
                charPattern = "trevor";

            else if (p_fullPath.IndexOf("others", StringComparison.CurrentCultureIgnoreCase) >= 0)
                charPattern = "others";

            else
                charPattern = null;

            return charPattern;
        }
        /// <summary>
        /// Maps a character name, lower-cased first, to its dictionary in the shared store; any
        /// other name gives null.
        /// </summary>
        private Dictionary<string, ObservableCollection<GtaVirtualVehicle>> RetrieveWorkingCollection(string p_char_name)
        {
            Dictionary<string, ObservableCollection<GtaVirtualVehicle>> _char_vehicles = null;
            switch (p_char_name.ToLower())
            {
                case "franklin":
                    _char_vehicles = _locatorHeart.FranklinsVehicles;
                    break;

                case "michael":
                    _char_vehicles = _locatorHeart.MichaelsVehicles;
                    break;

                case "trevor":
                    _char_vehicles = _locatorHeart.TrevorsVehicles;
                    break;

                case "others":
                    _char_vehicles = _locatorHeart.OthersVehicles;
                    break;
            }
            return _char_vehicles;
        }
        #endregion


        /*
            * Methods as Event Handlers for FileSystemWatchers
            */

        /// <summary>
        /// Reads a save file that the game may still be writing: while the game holds it open,
        /// opening it fails with a sharing violation, so it is read again until the game is done.
        /// </summary>
        private GtaVirtualVehicle ReadSaveOnceWritten(string p_XmlfilePath, string p_char_name)
        {
            // The loop ends only when a read succeeds; each attempt already waits 300 ms inside
            // the reader. Any other exception, other I/O errors included, leaves the loop and the
            // calling handler.
            GtaVirtualVehicle gvv = null;
            while (gvv == null)
            {
                try
                {
                    gvv = GenerateGtaVirtualVehicleFromXmlFile(p_XmlfilePath, _saved_captures_folder_path, p_char_name);
                }
                catch (IOException ex) when (ex.HResult == unchecked((int)0x80070020)) { }
            }
            return gvv;
        }

        /// <summary>
        /// Runs on a watcher thread. It reads the new save against the original thumbnails folder
        /// rather than the startup copies, adds the vehicle to its type's list on the UI thread,
        /// then recomputes that character's count.
        /// </summary>
        private void _Watcher_Created(object sender, FileSystemEventArgs e)
        {
            // determine which char is it for...
            string _char_name = GetCharNameFromFullPath(e.FullPath);

            GtaVirtualVehicle gvv = ReadSaveOnceWritten(e.FullPath, _char_name);

            #region Switch
            switch (gvv.VehicleType)
            {
                case TypeOfVehicle.Car:
                    this.Dispatcher.Invoke(() =>
                    {
                        RetrieveWorkingCollection(_char_name)["CARS"].Add(gvv);
                    });
                    break;

                case TypeOfVehicle.Helicopter:
                    this.Dispatcher.Invoke(() =>
                    {
                        RetrieveWorkingCollection(_char_name)["HELICOPTERS"].Add(gvv);
                    });
                    break;

                case TypeOfVehicle.Plane:
                    this.Dispatcher.Invoke(() =>
                    {
                        RetrieveWorkingCollection(_char_name)["PLANES"].Add(gvv);
                    });
                    break;

                case TypeOfVehicle.Boat:
                    this.Dispatcher.Invoke(() =>
                    {
                        RetrieveWorkingCollection(_char_name)["BOATS"].Add(gvv);
                    });
                    break;

                case TypeOfVehicle.Trailer:
                    this.Dispatcher.Invoke(() =>
                    {
                        RetrieveWorkingCollection(_char_name)["TRAILERS"].Add(gvv);
                    });
                    break;
            }

            // Invoke is synchronous, so the recount already includes the vehicle just added. The
            // names compared are the lower-case values GetCharNameFromFullPath returns; a null
            // name matches no case and no count changes.
            switch (_char_name)
            {
                case "franklin":
                    this._locatorHeart.FranklinsVehiclesCount = GetCount(_locatorHeart.FranklinsVehicles);
                    break;

                case "michael":
                    this._locatorHeart.MichaelsVehiclesCount = GetCount(_locatorHeart.MichaelsVehicles);
                    break;

                case "trevor":
                    this._locatorHeart.TrevorsVehiclesCount = GetCount(_locatorHeart.TrevorsVehicles);
                    break;

                case "others":
                    this._locatorHeart.OthersVehiclesCount = GetCount(_locatorHeart.OthersVehicles);
                    break;
            }
            #endregion
        }

        /// <summary>
        /// Updates a vehicle already in a list. It is found by ID in the list for the type just
        /// read, and only its three coordinates are copied, so its name, type, location and image
        /// stay as first loaded. One save can raise several Changed events, and each one re-reads
        /// the file.
        /// </summary>
        private void _Watcher_Changed(object sender, FileSystemEventArgs e)
        {

            // determine which char is it for...
            string _char_name = GetCharNameFromFullPath(e.FullPath);


            GtaVirtualVehicle gvv = ReadSaveOnceWritten(e.FullPath, _char_name);

            switch (gvv.VehicleType)
            {
                case TypeOfVehicle.Car:
                    this.Dispatcher.Invoke(() =>
                    {
                        // The search runs inside Invoke so the list is read on the UI thread that
                        // owns it.
                        var targetVehicle = RetrieveWorkingCollection(_char_name)["CARS"].Where(g => g.ID == gvv.ID).FirstOrDefault();
                        targetVehicle.PositionX = gvv.PositionX;
                        targetVehicle.PositionY = gvv.PositionY;
                        targetVehicle.PositionZ = gvv.PositionZ;
                    });
                    break;

                case TypeOfVehicle.Helicopter:
                    this.Dispatcher.Invoke(() =>
                    {
                        var targetVehicle = RetrieveWorkingCollection(_char_name)["HELICOPTERS"].Where(g => g.ID == gvv.ID).FirstOrDefault();
                        targetVehicle.PositionX = gvv.PositionX;
                        targetVehicle.PositionY = gvv.PositionY;
                        targetVehicle.PositionZ = gvv.PositionZ;
                    });
                    break;

                case TypeOfVehicle.Plane:
                    this.Dispatcher.Invoke(() =>
                    {
                        var targetVehicle = RetrieveWorkingCollection(_char_name)["PLANES"].Where(g => g.ID == gvv.ID).FirstOrDefault();
                        targetVehicle.PositionX = gvv.PositionX;
                        targetVehicle.PositionY = gvv.PositionY;
                        targetVehicle.PositionZ = gvv.PositionZ;
                    });
                    break;

                case TypeOfVehicle.Boat:
                    this.Dispatcher.Invoke(() =>
                    {
                        var targetVehicle = RetrieveWorkingCollection(_char_name)["BOATS"].Where(g => g.ID == gvv.ID).FirstOrDefault();
                        targetVehicle.PositionX = gvv.PositionX;
                        targetVehicle.PositionY = gvv.PositionY;
                        targetVehicle.PositionZ = gvv.PositionZ;
                    });
                    break;

                case TypeOfVehicle.Trailer:
                    this.Dispatcher.Invoke(() =>
                    {
                        var targetVehicle = RetrieveWorkingCollection(_char_name)["TRAILERS"].Where(g => g.ID == gvv.ID).FirstOrDefault();
                        targetVehicle.PositionX = gvv.PositionX;
                        targetVehicle.PositionY = gvv.PositionY;
                        targetVehicle.PositionZ = gvv.PositionZ;
                    });
                    break;
            }
        }

        private void _Watcher_Deleted(object sender, FileSystemEventArgs e)
        {

            // determine which char is it for...
            string _char_name = GetCharNameFromFullPath(e.FullPath);

            string xmlFileName = e.Name;

            // A deleted file can't be read, so the ID comes from its name: the text before the
            // first '-', with empty pieces dropped. 1234-Car.xml gives 1234, and so does
            // -1234-Car.xml. A name without a dash, such as 1234.xml, keeps its extension and
            // makes Int64.Parse throw.
            long _deletedGvvID = Int64.Parse(xmlFileName.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries)[0]);



            // These queries are lazy: each runs on this watcher thread when its Any is checked.
            // The lists are tried in type order, and only the first one that holds the ID loses
            // that vehicle, through the Dispatcher.
            var carMatched = RetrieveWorkingCollection(_char_name)["CARS"].Where(g => g.ID == _deletedGvvID);
            var heliMatched = RetrieveWorkingCollection(_char_name)["HELICOPTERS"].Where(g => g.ID == _deletedGvvID);
            var planeMatched = RetrieveWorkingCollection(_char_name)["PLANES"].Where(g => g.ID == _deletedGvvID);
            var boatMatched = RetrieveWorkingCollection(_char_name)["BOATS"].Where(g => g.ID == _deletedGvvID);
            var trailerMatched = RetrieveWorkingCollection(_char_name)["TRAILERS"].Where(g => g.ID == _deletedGvvID);

            if (carMatched.Any())
            {
                GtaVirtualVehicle _targetGvv = (carMatched.Any()) ? carMatched.Single() : null;

                if (_targetGvv != null)
                    Dispatcher.Invoke(() => RetrieveWorkingCollection(_char_name)["CARS"].Remove(_targetGvv));
            }

            else if (heliMatched.Any())
            {
                GtaVirtualVehicle _targetGvv = (heliMatched.Any()) ? heliMatched.Single() : null;

                if (_targetGvv != null)
                    Dispatcher.Invoke(() => RetrieveWorkingCollection(_char_name)["HELICOPTERS"].Remove(_targetGvv));
            }

            else if (planeMatched.Any())
            {
                GtaVirtualVehicle _targetGvv = (planeMatched.Any()) ? planeMatched.Single() : null;

                if (_targetGvv != null)
                    Dispatcher.Invoke(() => RetrieveWorkingCollection(_char_name)["PLANES"].Remove(_targetGvv));
            }

            else if (boatMatched.Any())
            {
                GtaVirtualVehicle _targetGvv = (boatMatched.Any()) ? boatMatched.Single() : null;

                if (_targetGvv != null)
                    Dispatcher.Invoke(() => RetrieveWorkingCollection(_char_name)["BOATS"].Remove(_targetGvv));

            }

            else if (trailerMatched.Any())
            {
                GtaVirtualVehicle _targetGvv = (trailerMatched.Any()) ? trailerMatched.Single() : null;

                if (_targetGvv != null)
                    Dispatcher.Invoke(() => RetrieveWorkingCollection(_char_name)["TRAILERS"].Remove(_targetGvv));
            }




            // After the removal the character's total is recounted, just as after an add.
            switch (_char_name)
            {
                case "franklin":
                    this._locatorHeart.FranklinsVehiclesCount = GetCount(_locatorHeart.FranklinsVehicles);
                    break;

                case "michael":
                    this._locatorHeart.MichaelsVehiclesCount = GetCount(_locatorHeart.MichaelsVehicles);
                    break;

                case "trevor":
                    this._locatorHeart.TrevorsVehiclesCount = GetCount(_locatorHeart.TrevorsVehicles);
                    break;

                case "others":
                    this._locatorHeart.OthersVehiclesCount = GetCount(_locatorHeart.OthersVehicles);
                    break;
            }
        }

        // Double click event
        private void AllLbx_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The file holds only the most recently double-clicked vehicle: any old copy is
            // deleted first, and a click that selects nothing leaves no file at all.
            string vh_temp_path = _temp_working_directory_path + "\\vh.txt";
            if (File.Exists(vh_temp_path))
            {
                File.Delete(vh_temp_path);
            } 

            // sender is whichever bound ListBox was clicked, since they all share this handler.
            var vh = ((ListBox)sender).SelectedItem as GtaVirtualVehicle; 

            if (vh == null)
                return;

            // Writes three lines, X, Y and Z, in the current culture's number format; e.g. 12.5,
            // -3 and 40.25 in a culture that uses a dot.
            File.WriteAllLines(vh_temp_path, new string[]{vh.PositionX.ToString(), vh.PositionY.ToString(), vh.PositionZ.ToString()});
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {

        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item sits in a ListBoxItem's template, so its TemplatedParent is the item,
            // and the item's Content is the vehicle it shows.
            ListBoxItem _targetItem = (sender as MenuItem).TemplatedParent as ListBoxItem;

            RenameWindow MyRenamingWindow = new RenameWindow();
            MyRenamingWindow.Owner = this.MainWindow;
            MyRenamingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The new name is taken when ShowDialog returns false, which is what closing the
            // dialog without setting DialogResult to true gives.
            if (MyRenamingWindow.ShowDialog() == false)
            {
                GtaVirtualVehicle selected = (GtaVirtualVehicle)_targetItem.Content;

                // A name is kept only when it is non-empty and differs from the current one by a
                // culture-sensitive, case-sensitive comparison, so "car" to "Car" counts as a
                // change. The vehicle object is updated first, then the rename is appended to the
                // open tab's file.
                if (!string.IsNullOrEmpty(MyRenamingWindow.NewNameTbx.Text) &&
                    !string.Equals(selected.Name, MyRenamingWindow.NewNameTbx.Text, StringComparison.CurrentCulture))
                {
                    selected.Name = MyRenamingWindow.NewNameTbx.Text;
                    UpdateXmlFileAfterRenaming(selected.ID, selected.Name);
                }
            }
        }
    }
}
