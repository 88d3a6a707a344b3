/*
 * Shows one service twice, as the English class and as the French class, each in its own grid, and
 * saves only the values a user changed. After each load the grid's Tag gets a snapshot of its
 * values (property name to value), taken once SelectedObject is set, since Values reads the grid's
 * rows. Save builds the update's SET text by comparing the grid with that snapshot, saves, loads
 * both classes again and takes new snapshots. Loading waits for OnShown so that a bad argument or
 * a failed load appears as a message over the open window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;

namespace QuaraTia.Example
{
    /// <summary>
    /// The host's part: one service in English and in French, each in a property grid with its editors, a case
    /// referral in a third grid, and a Save button. Errors are shown in a message, the window stays.
    /// </summary>
    public class ExampleForm : Form
    {
        public readonly PropertyGridControl EnglishGrid = new PropertyGridControl { Dock = DockStyle.Fill };
        public readonly PropertyGridControl FrenchGrid = new PropertyGridControl { Dock = DockStyle.Fill };
        public readonly PropertyGridControl CaseGrid = new PropertyGridControl { Dock = DockStyle.Fill };

        /// <summary>
        /// Used as the ControlEnvironment's LanguageID and as the language the Description case in
        /// UpdateMapping compares with LanguageID2.
        /// </summary>
        private const int English = 1, French = 2;

        // The Service_Detail column behind each grid row: column, English property, French property. The last
        // column is the service id, always set (to itself), so the mapping ends with a quoted value that Save closes.
        private static readonly string[,] Columns =
        {
            { "Description", "Description", "Description" },
            { "IsActive", "IsActive", "EstActif" },
            { "RushEnabled", "RushEnabled", "UrgentActivé" },
            { "WeightFactor", "WeightFactor", "FacteurDePondération" },
            { "EstimatedCost", "EstimatedCost", "EstimationDesCoûts" },
            { "Nomenclature", "Nomenclature", "Nomenclature" },
            { "ProviderID2", "Provider", "Fournisseur" },
            { "RequiresApproval", "RequiresApproval", "ApprobationRequise" },
            { "ServiceFlipEnabled", "ServiceFlipEnabled", "RetournerAutreServiceActivé" },
            { "ClosingCodesRequired", "ClosingCodesRequired", "CodesDeFermetureRequis" },
            { "TelephonicOnly", "TelephonicOnly", "TéléphoniqueSeulement" },
            { "QuickEntry", "QuickEntry", "EntréeRapide" },
            { "WhiteLabelEligible", "WhiteLabel", "MarqueBlanche" },
            { "DocumentClassID3", "DocumentClassification", "ClassificationDeDocuments" },
            { "StandardTATSchedule", "Standard", "Régulier" },
            { "RushedTATSchedule", "Rush", "Urgent" },
            { "APFlatRateEnabled", "APFlatRateEnabled", "TauxFixeActivéCP" },
            { "APDtlRateEnabled", "APDetailedBilling", "FacturationDétailléeCP" },
            { "APNegRateEnabled", "APNegotiableRate", "TauxNégociableCP" },
            { "MaximumFee", "APMaximumFee", "CoûtMaximalCP" },
            { "FlipService", "APFlipService", "RetournerAutreServiceCP" },
            { "ARFlatRateEnabled", "ARFlatRateEnabled", "TauxFixeActivéCR" },
            { "ARDtlRateEnabled", "ARDetailedBilling", "FacturationDétailléeCR" },
            { "ARNegRateEnabled", "ARNegotiableRate", "TauxNegotiableCR" },
            { "ARContingency", "ARContingency", "ContingenceCR" },
            { "HDRDisplayID", "DisplayID", "AfficherID" }
        };

        /// <summary>
        /// Kept until OnShown, where they are parsed.
        /// </summary>
        private readonly string[] arguments;
        /// <summary>
        /// Both stay null until OnShown loads them; Save checks the grid's SelectedObject before
        /// using them.
        /// </summary>
        private TALLETRAServiceProperties englishService;
        private FR_TALLETRAServiceProperties frenchService;

        public ExampleForm(string[] args)
        {
            arguments = args;
            Text = "QuaraTia";
            Width = 1200;
            Height = 700;

            TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            for (int i = 0; i < 3; i++)
                panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
            panel.Controls.Add(new GroupBox { Text = "English", Dock = DockStyle.Fill, Controls = { EnglishGrid } }, 0, 0);
            panel.Controls.Add(new GroupBox { Text = "Français", Dock = DockStyle.Fill, Controls = { FrenchGrid } }, 1, 0);
            panel.Controls.Add(new GroupBox { Text = "Case referral", Dock = DockStyle.Fill, Controls = { CaseGrid } }, 2, 0);
            Button save = new Button { Text = "Save", Dock = DockStyle.Bottom };
            save.Click += Save;
            Controls.Add(panel);
            Controls.Add(save);

            // The case grid gets a new CaseReferralProperty and takes no part in Save.
            CaseGrid.SelectedObject = new CaseReferralProperty();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                CommandLineArguments parsed = new CommandLineArguments(arguments);
                int displayID;
                // Needs a server, a database list, an Authentication of 0 or more and a numeric
                // DKEY; otherwise the exception below shows the usage text.
                if (parsed.Server == "" || parsed.DBs == null || parsed.Authentication < 0 || !int.TryParse(parsed.DocKey, out displayID))
                    throw new ArgumentException("Start with SERVER:name DB:name AUTHENTICATION:WINDOWS|SQL DKEY:service id");
                // Only the first database is used; Authentication 0 adds integrated security, e.g.
                // server local, database talletra gives "Data Source=local;Initial
                // Catalog=talletra;Integrated Security=SSPI".
                string connection = "Data Source=" + parsed.Server + ";Initial Catalog=" + parsed.DBs[0]
                    + (parsed.Authentication == 0 ? ";Integrated Security=SSPI" : "");

                englishService = new TALLETRAServiceProperties { MSSQLConnectionString = connection, TALLETRAControlEnvironment = new ControlEnvironment { LanguageID = English }, DisplayID = displayID };
                // The same id goes to DisplayID in the English class and AfficherID in the French
                // one.
                frenchService = new FR_TALLETRAServiceProperties { MSSQLConnectionString = connection, TALLETRAControlEnvironment = new ControlEnvironment { LanguageID = French }, AfficherID = displayID };
                // If this load throws, the French class is never loaded and its grid keeps no
                // SelectedObject, so Save skips it.
                englishService.Load();
                EnglishGrid.SelectedObject = englishService;
                // The snapshot UpdateMapping compares with; it must be in Tag before any Save.
                EnglishGrid.Tag = Values(EnglishGrid);
                englishService.AdjustEditors(EnglishGrid);
                frenchService.Load();
                FrenchGrid.SelectedObject = frenchService;
                FrenchGrid.Tag = Values(FrenchGrid);
                frenchService.AdjustEditors(FrenchGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves each loaded service whose values were changed, then loads both again: the update sets every
        /// language's row of the service, all but the Description.
        /// </summary>
        private void Save(object sender, EventArgs e)
        {
            try
            {
                // The SelectedObject check keeps a service that never loaded from being used, as
                // englishService is then null.
                if (EnglishGrid.SelectedObject != null && englishService.welladexValueChanged)
                {
                    // Column 1 of Columns holds the English property names, column 2 the French
                    // ones.
                    englishService.UpdateMapping = UpdateMapping(EnglishGrid, 1, English);
                    englishService.Save();
                }
                if (FrenchGrid.SelectedObject != null && frenchService.welladexValueChanged)
                {
                    frenchService.UpdateMapping = UpdateMapping(FrenchGrid, 2, French);
                    frenchService.Save();
                }
                // Both classes are loaded again whichever one was saved, so each grid shows what
                // the database now holds.
                if (EnglishGrid.SelectedObject != null)
                    englishService.Load();
                if (FrenchGrid.SelectedObject != null)
                    frenchService.Load();
                EnglishGrid.Refresh();
                FrenchGrid.Refresh();
                // New baselines, so the next Save sends only what changes after this one.
                EnglishGrid.Tag = Values(EnglishGrid);
                FrenchGrid.Tag = Values(FrenchGrid);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The SET part of the update from the grid's values changed since it was loaded: quotes doubled, "" (and
        /// -1, the English class's empty TAT schedule) as NULL, the last value's closing quote left for Save.
        /// </summary>
        private static string UpdateMapping(PropertyGridControl grid, int nameColumn, int language)
        {
            // Tag holds the snapshot from the last load; each property name in the chosen column
            // of Columns must be a field of the grid, or the lookup below throws.
            Dictionary<string, object> values = Values(grid), loaded = (Dictionary<string, object>)grid.Tag;
            List<string> set = new List<string>();
            for (int i = 0; i < Columns.GetLength(0); i++)
            {
                object value = values[Columns[i, nameColumn]];
                // The last row, the service id, is taken even when unchanged.
                if (Equals(value, loaded[Columns[i, nameColumn]]) && i < Columns.GetLength(0) - 1)
                    continue;
                // A bool is written as 1 or 0; a null value becomes "" through Convert.ToString
                // and then NULL.
                string text = value is bool ? ((bool)value ? "1" : "0") : Convert.ToString(value);
                // Any value whose text is -1 becomes NULL as well; a quote is doubled, e.g. O'Neil
                // gives 'O''Neil'.
                string sql = text == "" || text == "-1" ? "NULL" : "'" + text.Replace("'", "''") + "'";
                if (Columns[i, 0] == "Description")
                    sql = "case when LanguageID2 = " + language + " then " + sql + " else Description end";
                set.Add(Columns[i, 0] + " = " + sql);
            }
            string mapping = string.Join(", ", set);
            // Cuts the last character, the id's closing quote, e.g. "IsActive = '1', HDRDisplayID
            // = '7'" ends as "HDRDisplayID = '7".
            return mapping.Substring(0, mapping.Length - 1);
        }

        private static Dictionary<string, object> Values(PropertyGridControl grid)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            // Category rows hold the property rows; a field name seen twice keeps the later value.
            foreach (BaseRow category in grid.Rows)
                foreach (BaseRow row in category.ChildRows)
                    values[row.Properties.FieldName] = grid.GetCellValue(row, 0);
            return values;
        }
    }
}
