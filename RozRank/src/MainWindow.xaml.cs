/*
 * Main window that pages ranking entries for a chosen server, job and baby flag, numbers them with
 * tie-aware ranks, and exports the listed rows to text or Excel. Load builds a LibRoz Rank
 * enumerator on first use, and LoadAsync pulls the next 20 entries from it on a worker thread. It
 * appends (rank, item) tuples to RankList, while lastLevel, lastRank and rankCount carry the
 * ranking across pages. Changing the job group, the job or the baby flag calls ResetList, which
 * drops the enumerator and the counters, so the next Load starts over. Header clicks sort the
 * view, and Export reads rows through that sorted view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

using LibRoz;
using NPOI.HSSF.UserModel;
using NPOI.OpenXmlFormats.Spreadsheet;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace RozRank
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The window is its own DataContext, so the list binds to this collection by name.
        /// </summary>
        public static readonly DependencyProperty RankListProperty =
            DependencyProperty.Register("RankList", typeof(IList<Tuple<uint, RankItem>>), typeof(MainWindow));

        /// <summary>
        /// Bound flags: PanelEnabled is off while a page loads, and ExportEnabled is on only while
        /// rows are listed.
        /// </summary>
        public static readonly DependencyProperty PanelEnabledProperty =
            DependencyProperty.Register("PanelEnabled", typeof(bool), typeof(MainWindow));

        public static readonly DependencyProperty ExportEnabledProperty =
            DependencyProperty.Register("ExportEnabled", typeof(bool), typeof(MainWindow));

        /// <summary>
        /// Maps display labels to servers; Load casts the server combo's SelectedValue to Server,
        /// so that combo must yield these values.
        /// </summary>
        public static IReadOnlyDictionary<string, Server> ServerList { get; private set; } =
            new Dictionary<string, Server>()
            {
                {"묘르닐", Server.Mjolnir},
                {"브륀힐트", Server.Brynhild}
            };

        /// <summary>
        /// Job groups keyed by label. RefreshCheckBaby casts comboJobTree's selected item to one of
        /// these pairs and tests its key, so the group labels decide whether the baby option is
        /// offered.
        /// </summary>
        public static IReadOnlyDictionary<string, IReadOnlyList<Job>> JobList { get; private set; } =
            new Dictionary<string, IReadOnlyList<Job>>()
            {
                {"노비스", new List<Job>() {Job.Novice, Job.NoviceHigh}},
                {"비전승 1차", new List<Job>() {
                    Job.Swordsman, Job.Magician, Job.Archer,
                    Job.Acolyte, Job.Merchant, Job.Thief,
                    Job.Ninja
                }},
                {"비전승 2차", new List<Job>() {
                    Job.Knight, Job.Priest, Job.Wizard,
                    Job.Blacksmith, Job.Hunter, Job.Assassin,
                    Job.Crusader, Job.Monk, Job.Sage,
                    Job.Rogue, Job.Alchemist, Job.Bard,
                    Job.Dancer
                }},
                {"전승 1차", new List<Job>() {
                    Job.SwordsmanHigh, Job.MagicianHigh, Job.ArcherHigh,
                    Job.AcolyteHigh, Job.MerchantHigh, Job.ThiefHigh
                }},
                {"전승 2차", new List<Job>() {
                    Job.LordKnight, Job.HighPriest, Job.HighWizard,
                    Job.Whitesmith, Job.Sniper, Job.AssassinCross,
                    Job.Paladin, Job.Champion, Job.Professor,
                    Job.Stalker, Job.Creator, Job.Minstrel,
                    Job.Gypsy
                }},
                {"전체", new List<Job>() {Job.All, Job.AllFirst, Job.AllSecond, Job.AllFirstTranscendent, Job.AllSecondTranscendent}}
            };

        /// <summary>
        /// Each entry pairs the computed rank with its item. The constructor sets an
        /// ObservableCollection once, and after that the list changes only through Add and Clear.
        /// </summary>
        public IList<Tuple<uint, RankItem>> RankList
        {
            get { return (IList<Tuple<uint, RankItem>>)GetValue(RankListProperty); }
            private set { SetValue(RankListProperty, value); }
        }

        public bool PanelEnabled
        {
            get { return (bool)GetValue(PanelEnabledProperty); }
            private set { SetValue(PanelEnabledProperty, value); }
        }

        public bool ExportEnabled
        {
            get { return (bool)GetValue(ExportEnabledProperty); }
            private set { SetValue(ExportEnabledProperty, value); }
        }

        /// <summary>
        /// Kept between Load calls so each call continues where the last page ended; null means the
        /// next Load starts a fresh query.
        /// </summary>
        private IEnumerator<RankItem> rankEnumerator;
        /// <summary>
        /// rankCount is the number of rows added so far, lastLevel is the BLv of the previous row,
        /// and lastRank is the rank given to that level group.
        /// </summary>
        private uint lastLevel = 0;
        private uint lastRank = 0;
        private uint rankCount = 0;

        /// <summary>
        /// The header currently sorted on, or null when the view is unsorted; ResetSort uses this
        /// to skip work.
        /// </summary>
        private GridViewColumnHeader sortedColumnHeader = null;
        private ListSortDirection sortDirection = ListSortDirection.Ascending;

        public MainWindow()
        {
            // Created only here; ResetList clears it instead of replacing it, so bindings keep the
            // same instance.
            RankList = new ObservableCollection<Tuple<uint, RankItem>>();
            PanelEnabled = true;
            ExportEnabled = false;

            InitializeComponent();

            this.DataContext = this;
            status.Content = "대기";
        }

        private void Load(object sender, RoutedEventArgs e)
        {
            // The selections are read on every call, but they take effect only when the enumerator
            // is null, that is, after ResetList.
            var server = (Server)comboServer.SelectedValue;
            var job = (Job)comboJob.SelectedValue;
            var isBaby = checkBaby.IsChecked.Value;

            if(rankEnumerator == null)
            {
                rankEnumerator = new Rank(server, job, isBaby).GetEnumerator();
            }

            // LoadAsync's finally block turns these back on, and checkBaby comes back only if the
            // current job allows it.
            PanelEnabled = false;
            checkBaby.IsEnabled = false;
            ExportEnabled = false;
            status.Content = "불러오는 중";
            // This call is not awaited. LoadAsync is async void and handles its own errors, so
            // Load returns to the UI at once.
            LoadAsync();
        }

        private async void LoadAsync()
        {
            try
            {
                // Filled on the worker thread and read only after the await, so the two threads
                // never use it at the same time.
                IList<RankItem> items = new List<RankItem>(20);

                await Task.Run(() =>
                {
                    // Takes at most 20 entries per call. A short or empty page means the
                    // enumerator is spent, and later Loads add nothing.
                    for (var i = 0; i < 20; ++i)
                    {
                        if (!rankEnumerator.MoveNext()) { break; }
                        items.Add(rankEnumerator.Current);
                    }
                });

                // Competition ranking by BLv: rankCount counts every row, and a row with a new
                // level starts a group whose rank is that row's position. For levels 99, 99, 98
                // the rows get ranks 1, 1, 3. Because the counters persist, a tie that spans two
                // pages keeps the same rank.
                foreach (var item in items)
                {
                    ++rankCount;
                    if (lastLevel != item.BLv)
                    {
                        lastLevel = item.BLv;
                        lastRank = rankCount;
                    }
                    RankList.Add(new Tuple<uint, RankItem>(lastRank, item));
                }

                status.Content = "대기";
            }
            catch (Exception ex)
            {
                // Drops the enumerator and the rows, so a retry starts from the first entry.
                ResetList();
                status.Content = $"오류: {ex.Message}";
            }
            finally
            {
                // Runs after success and failure alike; export is enabled only when at least one
                // row is listed.
                PanelEnabled = true;
                RefreshCheckBaby();
                if (RankList.Count > 0) { ExportEnabled = true; }
            }
        }

        /// <summary>
        /// The baby flag applies only to the novice, the non-transcended groups, and their group
        /// filters AllFirst and AllSecond.
        /// </summary>
        private void RefreshCheckBaby()
        {
            // comboJobTree's items are JobList pairs, so the key is the group label tested below.
            var jobDesc = ((KeyValuePair<string, IReadOnlyList<Job>>)comboJobTree.SelectedItem).Key;
            var job = (Job)comboJob.SelectedValue;

            checkBaby.IsEnabled = job == Job.Novice || job == Job.AllFirst || job == Job.AllSecond ||
                jobDesc.Contains("비전승");
        }

        /// <summary>
        /// Called when the job selection or the baby flag changes and after a failed load, so rank
        /// numbering and paging never mix two queries.
        /// </summary>
        private void ResetList()
        {
            rankEnumerator = null;
            lastLevel = lastRank = rankCount = 0;
            RankList.Clear();
            ResetSort();

            ExportEnabled = false;
        }

        /// <summary>
        /// Shared handler; it tells the group combo and the baby checkbox apart by sender and
        /// treats any other sender as the job combo.
        /// </summary>
        private void JobChanged(object sender, RoutedEventArgs e)
        {
            if (sender == comboJobTree)
            {
                // Picking a group selects its first job. The null check in the other branch skips
                // RefreshCheckBaby while comboJob has no selection.
                comboJob.SelectedIndex = 0;
            }
            else if (comboJob.SelectedValue != null)
            {
                RefreshCheckBaby();
            }
            // Changing the job unchecks the baby flag, while toggling the checkbox itself keeps
            // the user's choice; either way the list is reset.
            if (sender != checkBaby) { checkBaby.IsChecked = false; }

            ResetList();
        }

        private void SortColumn(object sender, RoutedEventArgs e)
        {
            var header = sender as GridViewColumnHeader;
            // Headers with no column, such as the filler header after the last column, are
            // ignored.
            if (header.Column == null) { return; }

            var sort = listRank.Items.SortDescriptions;
            // A new header starts descending. Further clicks on the same header toggle it:
            // descending goes to ascending, then back to descending.
            var direction = header == sortedColumnHeader && sortDirection != ListSortDirection.Ascending ?
                ListSortDirection.Ascending : ListSortDirection.Descending;

            // The previous description is cleared first, so the view sorts by one column at a
            // time.
            ResetSort();
            // The property path of the column's DisplayMemberBinding is the sort key, so the view
            // sorts on the raw value, not on the converted text.
            sort.Add(new SortDescription(
                (header.Column.DisplayMemberBinding as Binding).Path.Path,
                direction
            ));

            sortedColumnHeader = header;
            sortDirection = direction;
            statusSort.Text = $"{(direction == ListSortDirection.Ascending ? " 오름차순 " : " 내림차순 ")}{header.Content}";
        }

        /// <summary>
        /// A null sortedColumnHeader means no header sort is active, so there is nothing to undo.
        /// </summary>
        private void ResetSort()
        {
            if (sortedColumnHeader == null) { return; }
            listRank.Items.SortDescriptions.Clear();
            sortedColumnHeader = null;
            sortDirection = ListSortDirection.Ascending;
            statusSort.Text = null;
        }

        private void Export(object sender, RoutedEventArgs e)
        {
            // listRank.Items is the view, so the export follows the current sort order.
            var items = listRank.Items;
            var columns = (listRank.View as GridView).Columns;

            if (items.Count == 0) { return; }

            try
            {
                using (var saveDialog = new SaveFileDialog())
                {
                    saveDialog.Title = "랭킹 내보내기";
                    saveDialog.Filter = "텍스트 파일 (*.txt)|*.txt|이전 엑셀 파일 (*.xls)|*.xls|엑셀 파일 (*.xlsx)|*.xlsx";
                    // FilterIndex counts from 1, so 3 preselects the .xlsx filter.
                    saveDialog.FilterIndex = 3;

                    saveDialog.ShowDialog();
                    var filepath = saveDialog.FileName;
                    // Returns quietly when the dialog gave no file name.
                    if (string.IsNullOrEmpty(filepath)) { return; }

                    var ext = Path.GetExtension(filepath);
                    // The extension check is case-sensitive. Any other extension is reported as an
                    // error status by the catch block below.
                    if (ext != ".txt" && ext != ".xls" && ext != ".xlsx")
                    {
                        throw new FileFormatException("지원하지 않는 파일포맷입니다.");
                    }

                    using (var stream = saveDialog.OpenFile())
                    {
                        // One evaluator is reused: each SetBinding replaces the previous binding,
                        // and Value is read straight after it.
                        var evaluator = new StringEvaluator();

                        if (ext == ".txt")
                        {
                            using (var writer = new StreamWriter(stream))
                            {
                                // The first line holds the column titles joined by commas.
                                writer.WriteLine(string.Join(",", columns.Select(c => c.Header as string)));

                                foreach (Tuple<uint, RankItem> item in items)
                                {
                                    var values = new List<string>(columns.Count);

                                    // Each cell gets a new binding with the column's path and
                                    // converter, sourced from the row, so the text matches what
                                    // the list shows.
                                    foreach (var column in columns)
                                    {
                                        var binding = column.DisplayMemberBinding as Binding;
                                        var evalBinding = new Binding();

                                        evalBinding.Source = item;
                                        evalBinding.Path = binding.Path;
                                        evalBinding.Converter = binding.Converter;

                                        evaluator.SetBinding(evalBinding);

                                        values.Add(evaluator.Value);
                                    }

                                    writer.WriteLine(string.Join(",", values));
                                }
                            }
                        }
                        else
                        {
                            // .xls writes a legacy HSSF workbook and .xlsx writes an XSSF one;
                            // both use the row and cell code below.
                            var isXlsx = ext == ".xlsx";
                            IWorkbook workbook = !isXlsx ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();

                            var sheet = workbook.CreateSheet("랭킹");
                            var rowIndex = 0;
                            var cellIndex = 0;

                            var row = sheet.CreateRow(rowIndex++);
                            foreach (var column in columns)
                            {
                                row.CreateCell(cellIndex++).SetCellValue(column.Header as string);
                            }

                            foreach (Tuple<uint, RankItem> item in items)
                            {
                                row = sheet.CreateRow(rowIndex++);
                                cellIndex = 0;

                                foreach (var column in columns)
                                {
                                    var binding = column.DisplayMemberBinding as Binding;
                                    var evalBinding = new Binding();

                                    evalBinding.Source = item;
                                    evalBinding.Path = binding.Path;
                                    evalBinding.Converter = binding.Converter;

                                    evaluator.SetBinding(evalBinding);

                                    var cell = row.CreateCell(cellIndex++);
                                    var value = evaluator.Value;
                                    // Text that parses as an int, such as a rank or a level, is
                                    // stored as a number, so the spreadsheet can sort and sum it;
                                    // anything else stays text.
                                    if (int.TryParse(value, out int intValue))
                                    {
                                        cell.SetCellValue(intValue);
                                    }
                                    else
                                    {
                                        cell.SetCellValue(value);
                                    }
                                }
                            }

                            // Only the .xlsx sheet gets an Excel table, with filters and striped
                            // rows, over the written range.
                            if (isXlsx)
                            {
                                var xssfSheet = sheet as XSSFSheet;
                                var table = xssfSheet.CreateTable().GetCTTable();

                                table.id = 1;
                                table.name = "Rank";
                                table.displayName = "랭킹";

                                // rowIndex and cellIndex now hold one past the last row and column
                                // written. The items.Count check above ensures there is at least
                                // one data row. With 3 columns and 2 data rows, both are 3, which
                                // gives the range A1:C3.
                                table.@ref = new AreaReference(new CellReference(0, 0), new CellReference(rowIndex - 1, cellIndex - 1)).FormatAsString();

                                // Table columns are numbered from 1, one for each exported column.
                                table.tableColumns = new CT_TableColumns() { count = (uint)cellIndex, tableColumn = new List<CT_TableColumn>() };
                                for (var i = 0; i < cellIndex; ++i)
                                {
                                    table.tableColumns.tableColumn.Add(new CT_TableColumn() { id = (uint)(i + 1) });
                                }

                                table.autoFilter = new CT_AutoFilter() { @ref = table.@ref };
                                table.tableStyleInfo = new CT_TableStyleInfo() { name = "TableStyleLight1", showRowStripes = true };
                            }

                            workbook.Write(stream);
                        }
                    }

                    // The status shows only the file name, not the full path.
                    status.Content = $"{Path.GetFileName(saveDialog.FileName)}로 내보냈습니다.";
                }
            }
            catch(Exception ex)
            {
                // Dialog, format and I/O errors all end here and are shown in the status bar.
                status.Content = $"오류: {ex.Message}";
            }
        }
    }
}
