/*
 * Shows a list of match log entries in a grid. Before binding, each entry's PointsAdded is derived
 * from the running blue and red totals. A row-loading handler then colours the fifth column by the
 * athlete on the entry.
 */
using CrossCutting.Settings;
using Domain.Entities;
using Domain.Enums;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Application.Views;

public partial class FrmMatchLog : Window
{
    public FrmMatchLog(List<MatchLog> matchLogs)
    {
        InitializeComponent();

        CalculatePointsAdded(matchLogs);

        dgLogs.ItemsSource = matchLogs;

        ConfiguraLabels();
        ColorirDataGrid();
    }

    private void CalculatePointsAdded(List<MatchLog> matchLogs)
    {
        // Entries are read in list order, and the first entry is compared against zero totals.
        int prevBlue = 0;
        int prevRed = 0;

        foreach (var log in matchLogs)
        {
            int currentBlue = log.TotalBluePoints;
            int currentRed = log.TotalRedPoints;

            if (log.Athlete == AthleteWinnerEnum.Blue)
            {
                // Example: on a Blue entry where the blue total goes from 3 to 5, PointsAdded is
                // 2.
                log.PointsAdded = currentBlue - prevBlue;
            }
            else if (log.Athlete == AthleteWinnerEnum.Red)
            {
                log.PointsAdded = currentRed - prevRed;
            }
            else
            {
                log.PointsAdded = 0;
            }

            // Both totals advance on every entry, including entries with neither athlete, so each
            // difference uses the latest totals.
            prevBlue = currentBlue;
            prevRed = currentRed;
        }
    }

    private void ColorirDataGrid()
    {
        dgLogs.LoadingRow += (sender, e) =>
        {
            if (e.Row.Item is MatchLog log)
            {
                // Column index 4 is fixed, and the row is skipped when that cell has no generated
                // content.
                var cell = dgLogs.Columns[4].GetCellContent(e.Row)?.Parent as DataGridCell;
                if (cell != null)
                {
                    if (log.Athlete == AthleteWinnerEnum.Blue)
                        cell.Foreground = new SolidColorBrush(Color.FromRgb(33, 150, 243));
                    else if (log.Athlete == AthleteWinnerEnum.Red)
                        cell.Foreground = new SolidColorBrush(Color.FromRgb(244, 67, 54));
                }
            }
        };
    }

    public void ConfiguraLabels()
    {
        var _labels = CrossCutting.Settings.Language.GetInstance(GlobalRules.GetInstance().Language).GetLabelsMatchManager;
    }
}
