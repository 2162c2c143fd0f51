/*
 * Shows either an editor for a race name and date or a day count toward that date, rebuilding the
 * whole body whenever the mode or the day changes. Build reads the shared store and replaces
 * body.Child, so each button handler first updates the store or the editing flag and then calls
 * Build again. Refresh keeps the panel chrome current and triggers a rebuild once the calendar day
 * has moved on.
 */
namespace Misavo
{
    /// <summary>A named countdown to a race day.</summary>
    sealed class RaceCountdownPanel : IExtraPanel
    {
        readonly RaceCountdownStore store;
        readonly System.Windows.Controls.Border body = new() { Padding = new System.Windows.Thickness(12) };
        readonly PanelConfig config = new("Race Day", "⚑", Theme.Amber) { BaseSize = new System.Windows.Size(260, 150), Closable = true };
        /// <summary>
        /// True while the user is editing a date that is already set; the editor also shows
        /// whenever no date is stored.
        /// </summary>
        bool editing;
        /// <summary>
        /// The day the current content was built for, which Refresh compares with today.
        /// </summary>
        DateTime shownDay = DateTime.Today;

        public MovablePanel Panel { get; }

        public RaceCountdownPanel(RaceCountdownStore store, Action onClose)
        {
            this.store = store;
            // Position and size are read from and written back to the store, so they outlive this
            // panel.
            Panel = new MovablePanel(config, () => store.Geometry.Geometry, value => store.Geometry.Geometry = value, body, onClose);
            Build();
        }

        public void Refresh(bool customizing)
        {
            // The midnight rebuild is skipped while editing, because Build would replace the
            // fields and lose what was typed.
            Panel.Update(config, customizing);
            // The day goes stale if the overlay is left open across midnight.
            if (!editing && shownDay != DateTime.Today)
                Build();
        }

        public void Close()
        {
        }

        void Build()
        {
            shownDay = DateTime.Today;
            var panel = new System.Windows.Controls.StackPanel();
            if (editing || store.Date is null)
            {
                var name = Forms.Field("Race name", store.Name);
                var date = new System.Windows.Controls.DatePicker
                {
                    SelectedDate = store.Date ?? DateTime.Today,
                    Margin = new System.Windows.Thickness(0, 8, 0, 8),
                    FontFamily = Theme.Pixel,
                };
                var row = new System.Windows.Controls.StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
                var save = new ChromeButton("Save", "✓", Theme.Lime);
                // An empty date picker saves today, which then shows as TODAY.
                save.Click += () => { store.Set(name.Text, date.SelectedDate ?? DateTime.Today); editing = false; Build(); };
                row.Children.Add(save);
                // Clear is offered only when changing an existing date, not when setting the first
                // one.
                if (store.Date is not null)
                {
                    var clear = new ChromeButton("Clear", "↺") { Margin = new System.Windows.Thickness(8, 0, 0, 0) };
                    clear.Click += () => { store.Clear(); editing = false; Build(); };
                    row.Children.Add(clear);
                }
                panel.Children.Add(name);
                panel.Children.Add(date);
                panel.Children.Add(row);
            }
            else
            {
                // Both sides are midnight values, so the difference is a whole number of days. A
                // race on the 10th seen on the 7th gives 3, shown as T-3 in amber; seen on the
                // 12th it gives -2, shown as T+2 in lime.
                var days = (int)(store.Date.Value.Date - DateTime.Today).TotalDays;
                var text = days < 0 ? $"T+{-days}" : days == 0 ? "TODAY" : $"T-{days}";
                var tint = days <= 0 ? Theme.Lime : Theme.Amber;

                // An empty name falls back to the label Race.
                panel.Children.Add(Theme.Text(store.Name.Length == 0 ? "Race" : store.Name, 10, Theme.InkFaint, upper: true));
                var count = Theme.Text(text, 26, Theme.Brush(tint), System.Windows.FontWeights.Black, upper: true);
                count.Effect = Theme.Phosphor(tint, 8);
                count.Margin = new System.Windows.Thickness(0, 8, 0, 8);
                panel.Children.Add(count);
                var edit = new ChromeButton("Edit", "✎");
                edit.Click += () => { editing = true; Build(); };
                panel.Children.Add(edit);
            }
            body.Child = panel;
        }
    }
}
