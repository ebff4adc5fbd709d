// Stand-in for Pabo.Calendar.MonthCalendar (the Pabo month-calendar control, not served as a
// package). A small month grid with only the members FormNotesCalendar uses: the active month,
// day selection (DaySelected), per-day text and colours asked through DayQueryInfo, week numbers
// and MonthChanged when the month is paged with the header arrows.
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Pabo.Calendar
{
    public enum mcGradientMode { None, HorizontalFill, VerticalFill }

    /// <summary>What a day cell shows when the DayQueryInfo handler sets OwnerDraw.</summary>
    public class DayInfo
    {
        public string Text { get; set; } = "";
        public Color TextColor { get; set; } = Color.Empty;
        public Color DateColor { get; set; } = Color.Empty;
        public Color BackColor1 { get; set; } = Color.Empty;
        public Color BackColor2 { get; set; } = Color.Empty;
        public mcGradientMode GradientMode { get; set; }
    }

    public class DayQueryInfoEventArgs : EventArgs
    {
        public DayQueryInfoEventArgs(DateTime date) { Date = date; }
        public DateTime Date { get; }
        public DayInfo Info { get; } = new DayInfo();
        public bool OwnerDraw { get; set; }
    }

    public class DaySelectedEventArgs : EventArgs
    {
        public DaySelectedEventArgs(string[] days) { Days = days; }
        /// <summary>The selected days as date text (yyyy-MM-dd).</summary>
        public string[] Days { get; }
    }

    public class MonthChangedEventArgs : EventArgs { }

    /// <summary>The month on show; setting Year or Month moves the calendar there.</summary>
    public class ActiveMonth
    {
        private readonly MonthCalendar _owner;
        private int _year = DateTime.Today.Year, _month = DateTime.Today.Month;
        internal ActiveMonth(MonthCalendar owner) { _owner = owner; }
        public int Year { get => _year; set { if (_year != value) { _year = value; _owner.OnMonthChanged(); } } }
        public int Month { get => _month; set { if (_month != value) { _month = value; _owner.OnMonthChanged(); } } }
        internal void Set(DateTime d) { _year = d.Year; _month = d.Month; _owner.OnMonthChanged(); }
    }

    public class MonthCalendar : Control
    {
        private const int HeaderHeight = 28, DayNameHeight = 20, WeekColWidth = 28;

        public MonthCalendar()
        {
            ActiveMonth = new ActiveMonth(this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        public ActiveMonth ActiveMonth { get; }
        public List<DateTime> SelectedDates { get; } = new List<DateTime>();
        public bool ShowWeeknumbers { get; set; }
        public bool Theme { get; set; }

        public event EventHandler<DayQueryInfoEventArgs> DayQueryInfo;
        public event EventHandler<DaySelectedEventArgs> DaySelected;
        public event EventHandler<MonthChangedEventArgs> MonthChanged;

        /// <summary>Selects the day (moving to its month if needed) and raises DaySelected.</summary>
        public void SelectDate(DateTime date)
        {
            date = date.Date;
            if (date.Year != ActiveMonth.Year || date.Month != ActiveMonth.Month) ActiveMonth.Set(date);
            SelectedDates.Clear();
            SelectedDates.Add(date);
            Invalidate();
            DaySelected?.Invoke(this, new DaySelectedEventArgs(new[] { date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) }));
        }

        internal void OnMonthChanged()
        {
            Invalidate();
            MonthChanged?.Invoke(this, new MonthChangedEventArgs());
        }

        /// <summary>First day shown: the week start on or before the 1st of the active month.</summary>
        private DateTime FirstShown
        {
            get
            {
                var first = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
                int back = ((int)first.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                return first.AddDays(-back);
            }
        }

        private Rectangle Grid => new Rectangle(ShowWeeknumbers ? WeekColWidth : 0, HeaderHeight + DayNameHeight,
            Width - (ShowWeeknumbers ? WeekColWidth : 0), Height - HeaderHeight - DayNameHeight);

        private DateTime? DayAt(Point p)
        {
            var g = Grid;
            if (!g.Contains(p) || g.Width < 7 || g.Height < 6) return null;
            int col = (p.X - g.X) * 7 / g.Width, row = (p.Y - g.Y) * 6 / g.Height;
            return FirstShown.AddDays(row * 7 + col);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Y < HeaderHeight)
            {
                // The header arrows page the month: left third back, right third forward.
                var cur = new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1);
                if (e.X < Width / 3) ActiveMonth.Set(cur.AddMonths(-1));
                else if (e.X > Width * 2 / 3) ActiveMonth.Set(cur.AddMonths(1));
                return;
            }
            var day = DayAt(e.Location);
            if (day.HasValue) SelectDate(day.Value);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var ci = CultureInfo.CurrentUICulture;
            g.Clear(BackColor);
            using var bold = new Font(Font, FontStyle.Bold);
            using var small = new Font(Font.FontFamily, Math.Max(6f, Font.Size - 1.5f));
            var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

            var head = new Rectangle(0, 0, Width, HeaderHeight);
            using (var hb = new SolidBrush(Theme ? Color.FromArgb(19, 56, 107) : SystemColors.Control))
                g.FillRectangle(hb, head);
            var headColor = Theme ? Color.White : ForeColor;
            TextRenderer.DrawText(g, "◀", bold, new Rectangle(0, 0, 40, HeaderHeight), headColor);
            TextRenderer.DrawText(g, "▶", bold, new Rectangle(Width - 40, 0, 40, HeaderHeight), headColor);
            TextRenderer.DrawText(g, new DateTime(ActiveMonth.Year, ActiveMonth.Month, 1).ToString("Y", ci), bold, head, headColor);

            var grid = Grid;
            float cw = grid.Width / 7f, rh = grid.Height / 6f;
            var first = FirstShown;
            for (int c = 0; c < 7; c++)
                TextRenderer.DrawText(g, ci.DateTimeFormat.AbbreviatedDayNames[(int)first.AddDays(c).DayOfWeek], Font,
                    Rectangle.Round(new RectangleF(grid.X + c * cw, HeaderHeight, cw, DayNameHeight)), Color.DimGray);

            for (int r = 0; r < 6; r++)
            {
                if (ShowWeeknumbers)
                {
                    int week = ci.Calendar.GetWeekOfYear(first.AddDays(r * 7), ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
                    TextRenderer.DrawText(g, week.ToString(), small, Rectangle.Round(new RectangleF(0, grid.Y + r * rh, WeekColWidth, rh)), Color.Gray);
                }
                for (int c = 0; c < 7; c++)
                    PaintDay(g, first.AddDays(r * 7 + c), Rectangle.Round(new RectangleF(grid.X + c * cw, grid.Y + r * rh, cw, rh)), bold, small);
            }
        }

        private void PaintDay(Graphics g, DateTime day, Rectangle cell, Font bold, Font small)
        {
            var q = new DayQueryInfoEventArgs(day);
            DayQueryInfo?.Invoke(this, q);
            var info = q.OwnerDraw ? q.Info : new DayInfo();
            bool inMonth = day.Month == ActiveMonth.Month;

            if (info.BackColor1 != Color.Empty)
            {
                var c2 = info.BackColor2 == Color.Empty ? info.BackColor1 : info.BackColor2;
                var mode = info.GradientMode == mcGradientMode.VerticalFill ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal;
                if (info.GradientMode == mcGradientMode.None) c2 = info.BackColor1;
                using var br = new LinearGradientBrush(cell, info.BackColor1, c2, mode);
                g.FillRectangle(br, cell);
            }
            if (SelectedDates.Contains(day))
                using (var sel = new SolidBrush(Color.FromArgb(70, SystemColors.Highlight))) g.FillRectangle(sel, cell);
            if (day == DateTime.Today)
                using (var p = new Pen(Color.OrangeRed, 2)) g.DrawRectangle(p, cell.X + 1, cell.Y + 1, cell.Width - 3, cell.Height - 3);
            g.DrawRectangle(Pens.Gainsboro, cell);

            var dateColor = info.DateColor != Color.Empty ? info.DateColor : (inMonth ? ForeColor : Color.Silver);
            TextRenderer.DrawText(g, day.Day.ToString(), bold, new Rectangle(cell.X + 3, cell.Y + 2, cell.Width - 6, cell.Height / 2),
                dateColor, TextFormatFlags.Left | TextFormatFlags.Top);
            if (!string.IsNullOrEmpty(info.Text))
                TextRenderer.DrawText(g, info.Text, small, new Rectangle(cell.X + 2, cell.Y + cell.Height / 2, cell.Width - 4, cell.Height / 2),
                    info.TextColor != Color.Empty ? info.TextColor : Color.DimGray, TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis);
        }
    }
}
