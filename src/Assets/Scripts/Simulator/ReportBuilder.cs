/*
 * A MonoBehaviour singleton that writes simulator output as CSV files in a new timestamped folder.
 * Each run gets its own Run_NNN.csv with one row per action, added through AddEntry. A single
 * HighLevelReport.csv gets one summary row per run when PublishFile closes that run's file, and a
 * mean row and a median row when the application quits. The calls must come in this order: Awake
 * creates the folder, InitializeDataHeader opens the summary file before any run is published,
 * Initialize opens a run file before AddEntry, and PublishFile ends the run. Per-run values pile
 * up in the lists and dictionaries below so that EndReport can compute the statistics.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class ReportBuilder : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake. Later copies remove their own component and leave this one in
        /// place.
        /// </summary>
        private static ReportBuilder _instance;
        public static ReportBuilder instance => _instance;

        [SerializeField] private bool _logToUnity = false;
        [SerializeField] private bool _errorsInOutput = false;
        [SerializeField] private string _outputFolder;

        /// <summary>
        /// Starts at zero and is raised before each run file is named, so the first run is numbered
        /// 1.
        /// </summary>
        private int _currRun = 0;
        public int currRun => _currRun;

        /// <summary>
        /// One entry per run passed through ApplyRunToDataFile, in run order, until EndReport sorts
        /// them for the medians.
        /// </summary>
        private List<int> allSeasons = new List<int>();
        private List<int> allGoals = new List<int>();
        private List<double> allCashes = new List<double>();
        private List<double> allLiquors = new List<double>();
        private List<double> allHashCoins = new List<double>();

        /// <summary>
        /// Per business, one value per applied run. The three dictionaries always gain keys
        /// together, so their lists for a given business stay the same length.
        /// </summary>
        private Dictionary<BusinessData, List<int>> allBusinessCustomers = new Dictionary<BusinessData, List<int>>();
        private Dictionary<BusinessData, List<int>> allBusinessRenovations = new Dictionary<BusinessData, List<int>>();
        private Dictionary<BusinessData, List<int>> allBusinessCards = new Dictionary<BusinessData, List<int>>();

        /// <summary>
        /// Per character, one value per applied run, kept in step just like the business
        /// dictionaries.
        /// </summary>
        private Dictionary<CharacterData, List<int>> allCharacterLevels = new Dictionary<CharacterData, List<int>>();
        private Dictionary<CharacterData, List<int>> allCharacterCards = new Dictionary<CharacterData, List<int>>();

        private StreamWriter _simulationOutput;
        private StreamWriter _compiledDataFile;

        /// <summary>
        /// True only once the timestamped folder has been created. PublishFile and EndReport do
        /// nothing while it is false.
        /// </summary>
        private bool _isReady;

        public void Awake()
        {
            if (_instance != null)
            {
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(this);
            _instance = this;

            Application.logMessageReceived += HandleLogMessageReceived;

            // A missing or nonexistent base folder leaves _isReady false, so nothing is published
            // later.
            if (string.IsNullOrEmpty(_outputFolder) || !Directory.Exists(_outputFolder))
            {
                Debug.LogError("ReportManager: filename is invalid. Can't initialize file report");
                return;
            }

            // The timestamp is appended with no separator, so _outputFolder must end in a path
            // separator for the run folder to be created inside it rather than beside it.
            _outputFolder = _outputFolder + "SimulationRun_" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            // Two simulator starts within the same second would produce the same name, so an
            // existing folder stops setup here.
            if (Directory.Exists(_outputFolder))
            {
                Debug.LogError("Folder already exists for current Simulator run");
                return;
            }

            Directory.CreateDirectory(_outputFolder);
            _isReady = true;
        }

        public void Initialize()
        {
            _currRun++;
            // The "000" format pads to three digits, so run 7 becomes Run_007.csv and run 1234
            // stays Run_1234.csv.
            _simulationOutput = new StreamWriter(_outputFolder + "/Run_" + _currRun.ToString("000") + ".csv");
            AddSimHeader();
        }

        public void InitializeDataHeader()
        {
            // Column order must match the order of values appended in ApplyRunToDataFile,
            // including three columns per business followed by two per character.
            _compiledDataFile = new StreamWriter(_outputFolder + "/HighLevelReport.csv");
            _compiledDataFile.Write("Run#,Season,Goal ID,Cash,Liquor,Hash Coins,Cash Crate Price");

            foreach (var data in DataManager.instance.allBusinessDatas)
            {
                string s = data.displayName;
                _compiledDataFile.Write(",{0},{1},{2}", s + " Customers", s + " Reno Lvl", s + " Cards");
            }

            foreach (var data in DataManager.instance.allCharacterDatas)
            {
                string s = data.displayName;
                _compiledDataFile.Write(",{0},{1}", s + " Level", s + " Cards");
            }

            _compiledDataFile.WriteLine(string.Empty);
        }

        /// <summary>
        /// Requires Initialize to have opened the run file first.
        /// </summary>
        public void AddEntry(string action)
        {
            _simulationOutput.WriteLine(GetRowEntry(action));
        }

        public void PublishFile()
        {
            if (!_isReady)
            {
                return;
            }

            // Clearing _simulationOutput below makes a second call return here, so a run's summary
            // row cannot be written twice.
            if (_simulationOutput == null)
            {
                return;
            }

            _simulationOutput.Flush();
            _simulationOutput.Close();
            _simulationOutput = null;

            // The summary row is written only when InitializeDataHeader has opened the high-level
            // file.
            if (_compiledDataFile != null)
            {
                ApplyRunToDataFile();
            }
        }

        /// <summary>
        /// Writes one summary row from the current UserData state and records the same numbers for
        /// EndReport's statistics.
        /// </summary>
        public void ApplyRunToDataFile()
        {
            StringBuilder builder = new StringBuilder(string.Empty);

            builder.Append("Run");
            builder.Append(_currRun);
            builder.Append(",");
            // Season and goal indices are shown one-based, so index 0 is written as 1.
            builder.Append(UserData.current.seasonIndex + 1);
            allSeasons.Add(UserData.current.seasonIndex + 1);
            builder.Append(",");
            builder.Append(UserData.current.goal + 1);
            allGoals.Add(UserData.current.goal + 1);           
            builder.Append(",");
            // "E3" gives scientific notation with three decimals. For example, 12345.6 is written
            // as 1.235E+004.
            builder.Append(UserData.current.cash.ToString("E3"));
            allCashes.Add(UserData.current.cash);
            builder.Append(",");
            builder.Append(UserData.current.liquors.ToString("0."));
            allLiquors.Add(UserData.current.liquors);
            builder.Append(",");
            builder.Append(UserData.current.hashCoins.ToString("0."));
            allHashCoins.Add(UserData.current.hashCoins);
            builder.Append(",");
            // Fills the Cash Crate Price column with a literal "?" so that the later columns stay
            // aligned with the header.
            builder.Append("?");

            foreach (var data in DataManager.instance.allBusinessDatas)
            {
                // Lists are created the first time a business is seen. All three are added
                // together, so checking one key is enough.
                if (!allBusinessCustomers.ContainsKey(data))
                {
                    allBusinessCards.Add(data, new List<int>());
                    allBusinessCustomers.Add(data, new List<int>());
                    allBusinessRenovations.Add(data, new List<int>());
                }

                var inUserData = UserData.current.GetBusinessFromBusinessData(data);
                // Full values are reported only when a season is loaded, that season lists this
                // business as active, and the business is built.
                if (SeasonService.instance.currentSeasonData != null && SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == data) && inUserData.isBuilt)
                {
                    builder.Append(",");
                    builder.Append(inUserData.level);
                    allBusinessCustomers[data].Add(inUserData.level);
                    builder.Append(",");
                    builder.Append(inUserData.cardUpgradeLevel);
                    allBusinessRenovations[data].Add(inUserData.cardUpgradeLevel);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                    allBusinessCards[data].Add(inUserData.GetNumberOfOwnedCards());
                }
                else if (inUserData.purchased)
                {
                    builder.Append(",0,");
                    allBusinessCustomers[data].Add(0);
                    builder.Append(inUserData.cardUpgradeLevel);
                    allBusinessRenovations[data].Add(inUserData.cardUpgradeLevel);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                    allBusinessCards[data].Add(inUserData.GetNumberOfOwnedCards());
                }
                else
                {
                    // Each branch adds exactly one value to each of the three lists, which keeps
                    // their counts equal to the number of applied runs.
                    builder.Append(",0,0,0");
                    allBusinessCards[data].Add(0);
                    allBusinessCustomers[data].Add(0);
                    allBusinessRenovations[data].Add(0);
                }
            }

            foreach (var data in DataManager.instance.allCharacterDatas)
            {
                if (!allCharacterCards.ContainsKey(data))
                {
                    allCharacterCards.Add(data, new List<int>());
                    allCharacterLevels.Add(data, new List<int>());
                }

                var inUserData = UserData.current.GetCharacterFromCharacterData(data);
                // A character missing from UserData is reported as level 0 with 0 cards.
                if (inUserData != null)
                {
                    builder.Append(",");
                    builder.Append(inUserData.level);
                    allCharacterLevels[data].Add(inUserData.level);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                    allCharacterCards[data].Add(inUserData.GetNumberOfOwnedCards());
                }
                else
                {
                    builder.Append(",0,0");
                    allCharacterLevels[data].Add(0);
                    allCharacterCards[data].Add(0);
                }
            }

            var newLine = builder.ToString();

            if (_logToUnity)
            {
                Debug.Log(newLine);
            }

            _compiledDataFile.WriteLine(newLine);
        }

        /// <summary>
        /// Writes the per-run header. Its columns must match the order in GetRowEntry.
        /// </summary>
        public void AddSimHeader()
        {
            _simulationOutput.Write("Game Time,Season,Goal ID,Goal String,Action,Cash,Liquor,Hash Coins,Cash Crate Price");

            foreach (var data in DataManager.instance.allBusinessDatas)
            {
                string s = data.displayName;
                _simulationOutput.Write(",{0},{1},{2}", s + " Customers", s + " Reno Lvl", s + " Cards");
            }

            foreach (var data in DataManager.instance.allCharacterDatas)
            {
                string s = data.displayName;
                _simulationOutput.Write(",{0},{1}", s + " Level", s + " Cards");
            }

            _simulationOutput.WriteLine(string.Empty);
        }

        /// <summary>
        /// Builds one action row with the same business and character branches as
        /// ApplyRunToDataFile, but adds game time, goal name and action text, and records nothing
        /// for the statistics.
        /// </summary>
        string GetRowEntry(string action)
        {
            StringBuilder builder = new StringBuilder(string.Empty);

            builder.Append(FormattingUtilities.GetFormattedDigitalTime(TimerService.instance.simulationTime));
            builder.Append(",");
            builder.Append(UserData.current.seasonIndex + 1);
            builder.Append(",");
            builder.Append(UserData.current.goal + 1);
            builder.Append(",");
            // When no claimable goal target exists, the word "null" is written as text.
            builder.Append(GoalService.instance.GetClaimableGoalTargetData() != null ? GoalService.instance.GetClaimableGoalTargetData().name : "null");
            builder.Append(",");
            builder.Append(action);
            builder.Append(",");
            builder.Append(UserData.current.cash.ToString("E3"));
            builder.Append(",");
            // The "0" format rounds to a whole number, so 12.6 is written as 13.
            builder.Append(UserData.current.liquors.ToString("0"));
            builder.Append(",");
            builder.Append(UserData.current.hashCoins.ToString("0"));
            builder.Append(",");
            builder.Append("?");

            foreach (var data in DataManager.instance.allBusinessDatas)
            {
                var inUserData = UserData.current.GetBusinessFromBusinessData(data);
                if (SeasonService.instance.currentSeasonData != null && SeasonService.instance.currentSeasonData.activeBusinesses.Find(x => x.businessData == data) && inUserData.isBuilt)
                {
                    builder.Append(",");
                    builder.Append(inUserData.level);
                    builder.Append(",");
                    builder.Append(inUserData.cardUpgradeLevel);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                }
                else if (inUserData.purchased)
                {
                    builder.Append(",0,");
                    builder.Append(inUserData.cardUpgradeLevel);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                }
                else
                {
                    builder.Append(",0,0,0");
                }
            }

            foreach (var data in DataManager.instance.allCharacterDatas)
            {
                var inUserData = UserData.current.GetCharacterFromCharacterData(data);
                if (inUserData != null)
                {
                    builder.Append(",");
                    builder.Append(inUserData.level);
                    builder.Append(",");
                    builder.Append(inUserData.GetNumberOfOwnedCards());
                }
                else
                {
                    builder.Append(",0,0");
                }
            }  

            var newLine = builder.ToString();

            if (_logToUnity)
            {
                Debug.Log(newLine);
            }

            return newLine;
        }

        /// <summary>
        /// The open run is published first so that its summary row is included before the mean and
        /// median rows are written.
        /// </summary>
        private void OnApplicationQuit()
        {
            PublishFile();

            if (_compiledDataFile != null)
            {
                EndReport();
            }
        }

        /// <summary>
        /// Appends a mean row and a median row to the high-level file, then closes it.
        /// Enumerable.Average throws on an empty list, so at least one run must have been applied.
        /// </summary>
        void EndReport()
        {
            if (!_isReady)
            {
                return;
            }

            _compiledDataFile.WriteLine(string.Empty);

            // Means are computed before the lists are sorted. Sorting does not change a mean, but
            // it keeps the order clear.
            string mean = string.Format("Mean,{0},{1},{2},{3},{4},?", allSeasons.Average().ToString("F1"), allGoals.Average().ToString("F1"), allCashes.Average().ToString("E3"), allLiquors.Average().ToString("F0"), allHashCoins.Average().ToString("F0"));
            allSeasons.Sort();
            allGoals.Sort();
            allCashes.Sort();
            allLiquors.Sort();
            allHashCoins.Sort();
            // The median is the element at Count / 2 after sorting. For example, [1,3,5,7] gives
            // index 2, so 5, and [2,4,9] gives index 1, so 4.
            string med = string.Format("Median,{0},{1},{2},{3},{4},?", allSeasons[allSeasons.Count / 2], allGoals[allGoals.Count / 2], allCashes[allCashes.Count / 2].ToString("E3"), allLiquors[allLiquors.Count / 2].ToString("F0"), allHashCoins[allHashCoins.Count / 2].ToString("F0"));

            foreach (var data in DataManager.instance.allBusinessDatas)
            {
                // Appending per business in DataManager order keeps these columns aligned with the
                // header.
                mean += "," + allBusinessCustomers[data].Average().ToString("F0");
                mean += "," + allBusinessRenovations[data].Average().ToString("F0");
                mean += "," + allBusinessCards[data].Average().ToString("F0");

                allBusinessCustomers[data].Sort();
                allBusinessRenovations[data].Sort();
                allBusinessCards[data].Sort();

                med += "," + allBusinessCustomers[data][allBusinessCustomers[data].Count / 2];
                med += "," + allBusinessRenovations[data][allBusinessCustomers[data].Count / 2];
                med += "," + allBusinessCards[data][allBusinessCards[data].Count / 2];
            }

            foreach (var data in DataManager.instance.allCharacterDatas)
            {
                mean += "," + allCharacterLevels[data].Average().ToString("F0");
                mean += "," + allCharacterCards[data].Average().ToString("F0");

                allCharacterLevels[data].Sort();
                allCharacterCards[data].Sort();

                med += "," + allCharacterLevels[data][allCharacterLevels[data].Count / 2];
                med += "," + allCharacterCards[data][allCharacterCards[data].Count / 2];
            }


            _compiledDataFile.WriteLine(mean);
            // Write rather than WriteLine, so the file ends without a trailing newline.
            _compiledDataFile.Write(med);
            _compiledDataFile.Flush();
            _compiledDataFile.Close();
        }

        /// <summary>
        /// Copies errors, asserts and exceptions into the current run file as message and stack
        /// trace, but only while _errorsInOutput is set.
        /// </summary>
        private void HandleLogMessageReceived(string condition, string stackTrace, LogType type)
        {
            if (_errorsInOutput)
            {
                if (type == LogType.Exception || type == LogType.Assert || type == LogType.Error)
                {
                    // Between PublishFile and the next Initialize no run file is open, so messages
                    // logged in that gap are dropped.
                    if (_simulationOutput != null)
                    {
                        _simulationOutput.WriteLine(condition + "," + stackTrace);
                    }
                }
            }
        }
    }
}
