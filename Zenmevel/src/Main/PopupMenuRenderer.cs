/*
 * Styles WinForms context menus. ShortcutMenuItem holds an item's shortcut text and either hands
 * it to the native shortcut column or leaves it for a renderer to draw. ContextMenuStyler sets
 * margins and paddings scaled with the system menu height, widens the menu so shortcut text fits,
 * and installs a themed renderer. ApplyMenuLayout and ApplyTheme both branch on high contrast:
 * there the native shortcut column and system renderer are used, otherwise ThemedMenuRenderer
 * paints everything from a color table built from WPF application resources. Layout measures the
 * items as they stand, so it has to be run again after item text, visibility or shortcut text
 * change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Zenmevel.Main;

/// <summary>
/// The shortcut label goes through the native shortcut column only when UpdateShortcutVisibility
/// enables it; otherwise ShortcutText is left for a custom renderer to draw.
/// </summary>
internal sealed class ShortcutMenuItem : ToolStripMenuItem
{
    /// <summary>
    /// Last value passed to UpdateShortcutVisibility; true means the native column is responsible
    /// for the text.
    /// </summary>
    private bool _shortcutsEnabled;
    private string _shortcutText = string.Empty;

    public ShortcutMenuItem(string text, EventHandler? onClick)
        : base(text, image: null, onClick)
    {
        // The native column starts hidden until UpdateShortcutVisibility decides.
        ShowShortcutKeys = false;
    }

    public string ShortcutText
    {
        get => _shortcutText;
        set
        {
            // Null is stored as empty so readers can rely on IsNullOrEmpty, and an unchanged value
            // returns without a repaint.
            string normalized = value ?? string.Empty;
            if (_shortcutText == normalized)
            {
                return;
            }

            _shortcutText = normalized;
            // Repaints so a renderer that draws the text itself picks up the new value.
            Invalidate();
        }
    }

    /// <summary>
    /// The themed renderer draws the shortcut text only when this is false.
    /// </summary>
    public bool ShortcutsEnabled => _shortcutsEnabled;

    /// <summary>
    /// The native column is used only when enabled and the text is non-empty; for example, enabled
    /// with empty text leaves the column hidden and the display string null.
    /// </summary>
    public void UpdateShortcutVisibility(bool shortcutsEnabled)
    {
        _shortcutsEnabled = shortcutsEnabled;

        bool shouldShowShortcut = shortcutsEnabled
            && !string.IsNullOrEmpty(_shortcutText);

        // The column is switched off before the display string changes and switched on only after
        // it has been set.
        if (!shouldShowShortcut)
        {
            ShowShortcutKeys = false;
        }

        ShortcutKeyDisplayString = shouldShowShortcut
            ? _shortcutText
            : null;
        ShowShortcutKeys = shouldShowShortcut;
    }
}

/// <summary>
/// Base sizes assume a system menu height of BaseDimension pixels and are converted by Scale to the
/// current menu height.
/// </summary>
internal static class ContextMenuStyler
{
    /// <summary>
    /// Menu height the base sizes below are expressed for; Scale divides by it.
    /// </summary>
    private const int BaseDimension = 34;
    private const int BaseItemVerticalPadding = 2;
    private const int BaseItemVerticalMargin = 2;
    private const int BaseFirstItemTopMargin = 6;
    private const int BaseItemHorizontalPadding = 8;
    private const int BaseSelectionInset = 4;
    private const int BaseSeparatorHorizontalPadding = 8;
    private const int BaseSeparatorVerticalMargin = 4;
    /// <summary>
    /// Extra width added between the item content and the widest shortcut text.
    /// </summary>
    private const int BaseShortcutGap = 32;
    /// <summary>
    /// Space kept between the drawn shortcut text and the item's right edge.
    /// </summary>
    private const int BaseShortcutRightPadding = 24;

    /// <summary>
    /// Runs two passes. The first sets separator and item spacing and enlarges the outer margins of
    /// the first and last shown items. The second runs outside high contrast when a shown item has
    /// shortcut text. It widens the menu and fixes every shortcut item to one shared width.
    /// </summary>
    public static void ApplyMenuLayout(ContextMenuStrip menu)
    {
        int menuMargin = Scale(BaseSeparatorVerticalMargin);
        int itemMargin = Scale(BaseItemVerticalMargin);
        int itemPadding = Scale(BaseItemVerticalPadding);
        ToolStripItem? firstVisibleItem = null;
        ToolStripItem? lastVisibleItem = null;
        bool highContrast = SystemInformation.HighContrast;
        // High contrast uses no left text padding; in the themed path the renderer also shifts
        // text right by this padding.
        int horizontalPadding = highContrast
            ? 0
            : Scale(BaseItemHorizontalPadding);

        // Suspending layout makes all margin changes take effect in one layout pass at
        // ResumeLayout.
        menu.SuspendLayout();
        try
        {
            // Clears any minimum width set by an earlier call so the natural width measured below
            // is not inflated by it.
            menu.MinimumSize = Size.Empty;
            foreach (ToolStripItem item in menu.Items)
            {
                if (item is ToolStripSeparator)
                {
                    // Separators get vertical spacing only; their padding is left as it is.
                    item.Margin = new Padding(0, menuMargin, 0, menuMargin);
                }
                else
                {
                    item.Padding = new Padding(horizontalPadding, itemPadding, 0, itemPadding);
                    item.Margin = new Padding(0, itemMargin, 0, itemMargin);
                }

                // Shortcut items return to auto size, undoing a fixed size from an earlier call,
                // and give their text to the native column only in high contrast.
                if (item is ShortcutMenuItem shortcutItem)
                {
                    shortcutItem.AutoSize = true;
                    shortcutItem.UpdateShortcutVisibility(highContrast);
                }

                // Only items that will be shown count, so hidden items at either end do not
                // receive the enlarged end margins.
                if (item.Available)
                {
                    firstVisibleItem ??= item;
                    lastVisibleItem = item;
                }
            }

            // The first shown item gets a larger top margin and the last a larger bottom margin. A
            // single shown item gets both. At menu height 34 these become 6 pixels while other
            // item margins stay at Scale(2) = 2.
            int firstTopMargin = Scale(BaseFirstItemTopMargin);
            if (firstVisibleItem is not null)
            {
                Padding margin = firstVisibleItem.Margin;
                firstVisibleItem.Margin = new Padding(
                    margin.Left,
                    firstTopMargin,
                    margin.Right,
                    margin.Bottom);
            }

            if (lastVisibleItem is not null)
            {
                Padding margin = lastVisibleItem.Margin;
                lastVisibleItem.Margin = new Padding(
                    margin.Left,
                    margin.Top,
                    margin.Right,
                    firstTopMargin);
            }
        }
        finally
        {
            menu.ResumeLayout(performLayout: true);
        }

        // In high contrast the native shortcut column handles the text, so no width is added.
        if (highContrast)
        {
            return;
        }

        int shortcutWidth = MeasureShortcutWidth(menu);
        // Zero means no shown shortcut item has text, so the natural width is kept.
        if (shortcutWidth <= 0)
        {
            return;
        }

        // Example: natural width 200 and widest shortcut item 180 leave 20 for borders and
        // margins. With gap 32 and shortcut text 60 the menu becomes 292 and each shortcut item
        // 272. The remainder never drops below the system border width.
        int naturalWidth = menu.GetPreferredSize(Size.Empty).Width;
        int widestItemWidth = MeasureMaximumItemWidth(menu);
        int widthBeforeShortcut = Math.Max(
            SystemInformation.BorderSize.Width,
            naturalWidth - widestItemWidth);
        int menuWidth = naturalWidth
            + Scale(BaseShortcutGap)
            + shortcutWidth;
        int itemWidth = menuWidth - widthBeforeShortcut;
        // A minimum height of 0 leaves the height to the normal layout.
        menu.MinimumSize = new Size(menuWidth, 0);

        menu.SuspendLayout();
        try
        {
            foreach (ToolStripItem item in menu.Items)
            {
                if (item is not ShortcutMenuItem shortcutItem)
                {
                    continue;
                }

                // Height is read while AutoSize is still on; AutoSize is then turned off so the
                // fixed width set next is kept.
                int itemHeight = shortcutItem.GetPreferredSize(Size.Empty).Height;
                shortcutItem.AutoSize = false;
                shortcutItem.Size = new Size(itemWidth, itemHeight);
            }
        }
        finally
        {
            menu.ResumeLayout(performLayout: true);
        }
    }

    /// <summary>
    /// Returns the widest shortcut text among shown shortcut items, measured in each item's own
    /// font; 0 when there is none.
    /// </summary>
    private static int MeasureShortcutWidth(ContextMenuStrip menu)
    {
        int width = 0;
        foreach (ToolStripItem item in menu.Items)
        {
            if (!item.Available)
            {
                continue;
            }

            if (item is ShortcutMenuItem shortcutItem
                && !string.IsNullOrEmpty(shortcutItem.ShortcutText))
            {
                width = Math.Max(
                    width,
                    TextRenderer.MeasureText(
                        shortcutItem.ShortcutText,
                        shortcutItem.Font).Width);
            }
        }

        return width;
    }

    /// <summary>
    /// Only shown shortcut items are counted; separators and other item kinds do not affect the
    /// result.
    /// </summary>
    private static int MeasureMaximumItemWidth(ContextMenuStrip menu)
    {
        int width = 0;
        foreach (ToolStripItem item in menu.Items)
        {
            if (!item.Available)
            {
                continue;
            }

            if (item is ShortcutMenuItem shortcutItem)
            {
                width = Math.Max(
                    width,
                    shortcutItem.GetPreferredSize(Size.Empty).Width);
            }
        }

        return width;
    }

    /// <summary>
    /// High contrast switches to system rendering and system menu colors. Otherwise a color table
    /// is built from resources, and a new renderer replaces the current one unless the current
    /// themed renderer already has the same colors.
    /// </summary>
    public static void ApplyTheme(ContextMenuStrip menu)
    {
        if (SystemInformation.HighContrast)
        {
            menu.RenderMode = ToolStripRenderMode.System;
            menu.BackColor = global::System.Drawing.SystemColors.Menu;
            menu.ForeColor = global::System.Drawing.SystemColors.MenuText;
            return;
        }

        MenuColorTable theme = MenuColorTable.CreateFromResources();

        // When the colors match, the existing renderer and colors are kept and no new renderer is
        // created.
        if (menu.Renderer is ThemedMenuRenderer renderer && renderer.IsSameTheme(theme))
        {
            return;
        }

        menu.Renderer = new ThemedMenuRenderer(theme);
        menu.BackColor = theme.BackgroundColor;
        menu.ForeColor = theme.TextColor;
    }

    /// <summary>
    /// Scales by MenuHeight / 34, rounding to nearest through the added 17, with a minimum of 1. At
    /// menu height 51, Scale(8) = (408 + 17) / 34 = 12. At menu height 20, Scale(2) = (40 + 17) /
    /// 34 = 1.
    /// </summary>
    private static int Scale(int value)
    {
        return Math.Max(1, (value * SystemInformation.MenuHeight + 17) / BaseDimension);
    }

    /// <summary>
    /// Paints flat backgrounds, the selection, the border and separators from the color table. It
    /// also draws shortcut text itself for items whose native column is off.
    /// </summary>
    private sealed class ThemedMenuRenderer(MenuColorTable theme) : ToolStripProfessionalRenderer(theme)
    {
        private readonly MenuColorTable _theme = theme;

        public bool IsSameTheme(MenuColorTable other)
        {
            return _theme.MatchesColors(other);
        }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = e.Item.Enabled
                ? _theme.TextColor
                : _theme.DisabledTextColor;

            Rectangle textRectangle = e.TextRectangle;
            // Text moves right by the item's left padding, and its width shrinks by the same
            // amount, never below 0.
            int itemHorizontalPadding = e.Item.Padding.Left;
            textRectangle.X += itemHorizontalPadding;
            textRectangle.Width = Math.Max(0, textRectangle.Width - itemHorizontalPadding);

            TextRenderer.DrawText(
                e.Graphics,
                e.Text,
                e.TextFont,
                textRectangle,
                e.TextColor,
                e.TextFormat | TextFormatFlags.PreserveGraphicsClipping);

            // Shortcut text is drawn here only for shortcut items whose native column is off and
            // whose text is non-empty.
            if (e.Item is not ShortcutMenuItem shortcutItem
                || shortcutItem.ShortcutsEnabled
                || string.IsNullOrEmpty(shortcutItem.ShortcutText))
            {
                return;
            }

            // The shortcut box runs from x 0 to rightPadding short of the item's right edge, and
            // the text is right-aligned and vertically centered on the label's row.
            int rightPadding = Scale(BaseShortcutRightPadding);
            Rectangle shortcutRectangle = new(
                0,
                e.TextRectangle.Y,
                Math.Max(0, e.Item.Width - rightPadding),
                e.TextRectangle.Height);

            TextRenderer.DrawText(
                e.Graphics,
                shortcutItem.ShortcutText,
                e.TextFont,
                shortcutRectangle,
                e.TextColor,
                TextFormatFlags.NoPrefix
                    | TextFormatFlags.Right
                    | TextFormatFlags.SingleLine
                    | TextFormatFlags.VerticalCenter
                    | TextFormatFlags.PreserveGraphicsClipping);
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            using SolidBrush brush = new(_theme.BackgroundColor);
            e.Graphics.FillRectangle(brush, e.AffectedBounds);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            // A strip of 1 pixel or less in either direction gets no border, since Width - 1 or
            // Height - 1 would leave nothing to draw.
            if (e.ToolStrip.Width <= 1 || e.ToolStrip.Height <= 1)
            {
                return;
            }

            using Pen pen = new(_theme.BorderColor);
            // Subtracting 1 keeps the one-pixel outline inside the strip's bounds.
            e.Graphics.DrawRectangle(pen, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            // The whole item is cleared first, so unselected items show only the background.
            using (SolidBrush background = new(_theme.BackgroundColor))
            {
                e.Graphics.FillRectangle(
                    background,
                    new Rectangle(Point.Empty, e.Item.Size));
            }

            if (!e.Item.Selected && !e.Item.Pressed)
            {
                return;
            }

            // The highlight is inset by Scale(4) on both sides and spans the full height; the
            // pressed color wins when an item is both pressed and selected.
            int inset = Scale(BaseSelectionInset);
            Rectangle selection = new(
                inset,
                0,
                e.Item.Width - inset * 2,
                e.Item.Height);

            using SolidBrush brush = new(
                e.Item.Pressed
                    ? _theme.PressedItemColor
                    : _theme.SelectedItemColor);
            e.Graphics.FillRectangle(brush, selection);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            using (SolidBrush background = new(_theme.BackgroundColor))
            {
                e.Graphics.FillRectangle(
                    background,
                    new Rectangle(Point.Empty, e.Item.Size));
            }

            // The separator line runs across the vertical middle, inset by Scale(8) on both sides.
            int horizontalPadding = Scale(BaseSeparatorHorizontalPadding);
            int middle = e.Item.Height / 2;

            using Pen pen = new(_theme.SeparatorColor);
            e.Graphics.DrawLine(
                pen,
                horizontalPadding,
                middle,
                e.Item.Width - horizontalPadding,
                middle);
        }

        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            // Arrow color follows the item's enabled state, matching the text; the base renderer
            // then draws the arrow.
            e.ArrowColor = e.Item.Enabled
                ? _theme.TextColor
                : _theme.DisabledTextColor;
            base.OnRenderArrow(e);
        }

    }

    /// <summary>
    /// Holds the resolved colors and maps them onto the professional color table properties, so
    /// drawing left to the base renderer uses the same palette.
    /// </summary>
    private sealed class MenuColorTable : ProfessionalColorTable
    {
        private readonly global::System.Drawing.Color _background;
        private readonly global::System.Drawing.Color _selection;
        private readonly global::System.Drawing.Color _pressed;
        private readonly global::System.Drawing.Color _border;
        private readonly global::System.Drawing.Color _separator;

        private MenuColorTable(
            global::System.Drawing.Color background,
            global::System.Drawing.Color text,
            global::System.Drawing.Color disabledText,
            global::System.Drawing.Color selection,
            global::System.Drawing.Color pressed,
            global::System.Drawing.Color border,
            global::System.Drawing.Color separator)
        {
            _background = background;
            _selection = selection;
            _pressed = pressed;
            _border = border;
            _separator = separator;
            TextColor = text;
            DisabledTextColor = disabledText;
        }

        public global::System.Drawing.Color BackgroundColor => _background;

        public global::System.Drawing.Color TextColor { get; }

        public global::System.Drawing.Color DisabledTextColor { get; }

        public global::System.Drawing.Color SelectedItemColor => _selection;

        public global::System.Drawing.Color PressedItemColor => _pressed;

        public global::System.Drawing.Color BorderColor => _border;

        public global::System.Drawing.Color SeparatorColor => _separator;

        /// <summary>
        /// Compares the seven colors field by field; ApplyTheme uses this to decide whether the
        /// renderer must be replaced.
        /// </summary>
        public bool MatchesColors(MenuColorTable other)
        {
            return other is not null
                && _background == other._background
                && TextColor == other.TextColor
                && DisabledTextColor == other.DisabledTextColor
                && _selection == other._selection
                && _pressed == other._pressed
                && _border == other._border
                && _separator == other._separator;
        }

        /// <summary>
        /// Gradient and image-margin properties all return the background, so the base renderer
        /// paints them as flat fills.
        /// </summary>
        public override global::System.Drawing.Color ToolStripDropDownBackground => _background;

        public override global::System.Drawing.Color ToolStripGradientBegin => _background;

        public override global::System.Drawing.Color ToolStripGradientMiddle => _background;

        public override global::System.Drawing.Color ToolStripGradientEnd => _background;

        public override global::System.Drawing.Color ImageMarginGradientBegin => _background;

        public override global::System.Drawing.Color ImageMarginGradientMiddle => _background;

        public override global::System.Drawing.Color ImageMarginGradientEnd => _background;

        public override global::System.Drawing.Color MenuBorder => _border;

        public override global::System.Drawing.Color MenuItemBorder => _selection;

        public override global::System.Drawing.Color MenuItemSelected => _selection;

        public override global::System.Drawing.Color MenuItemSelectedGradientBegin => _selection;

        public override global::System.Drawing.Color MenuItemSelectedGradientEnd => _selection;

        public override global::System.Drawing.Color MenuItemPressedGradientBegin => _pressed;

        public override global::System.Drawing.Color MenuItemPressedGradientMiddle => _pressed;

        public override global::System.Drawing.Color MenuItemPressedGradientEnd => _pressed;

        public override global::System.Drawing.Color SeparatorDark => _separator;

        public override global::System.Drawing.Color SeparatorLight => _separator;

        public override global::System.Drawing.Color ToolStripBorder => _border;

        /// <summary>
        /// The background is resolved first because every other color is flattened onto it by
        /// EnsureOpaque. Each color falls back to a system color when its resource is missing.
        /// </summary>
        public static MenuColorTable CreateFromResources()
        {
            global::System.Drawing.Color background = ResolveBrush(
                StringResources.GetString(17455),
                global::System.Drawing.SystemColors.Menu);
            global::System.Drawing.Color text = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(17276),
                    global::System.Drawing.SystemColors.MenuText),
                background);
            global::System.Drawing.Color disabledText = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(17254),
                    global::System.Drawing.SystemColors.GrayText),
                background);
            global::System.Drawing.Color selection = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(17231),
                    global::System.Drawing.SystemColors.Highlight),
                background);
            global::System.Drawing.Color pressed = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(19629),
                    global::System.Drawing.SystemColors.Highlight),
                background);
            global::System.Drawing.Color border = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(19676),
                    global::System.Drawing.SystemColors.MenuBar),
                background);
            global::System.Drawing.Color separator = EnsureOpaque(
                ResolveBrush(
                    StringResources.GetString(19651),
                    global::System.Drawing.SystemColors.ControlDark),
                background);

            return new MenuColorTable(
                background,
                text,
                disabledText,
                selection,
                pressed,
                border,
                separator);
        }

        private static global::System.Drawing.Color ResolveBrush(
            string key,
            global::System.Drawing.Color fallback)
        {
            // Falls back when there is no current application, when the key is not found, or when
            // the resource is not a SolidColorBrush.
            if (System.Windows.Application.Current?.TryFindResource(key) is
                System.Windows.Media.SolidColorBrush brush)
            {
                // Copies the WPF color channels, alpha included, into a GDI+ color.
                System.Windows.Media.Color color = brush.Color;
                return global::System.Drawing.Color.FromArgb(
                    color.A,
                    color.R,
                    color.G,
                    color.B);
            }

            return fallback;
        }

        /// <summary>
        /// Blends a translucent color over the background. Each channel is (c * a + bg * (255 - a))
        /// / 255 with integer division. For example, red 255 at alpha 128 over background red 0
        /// gives 32640 / 255 = 128.
        /// </summary>
        private static global::System.Drawing.Color EnsureOpaque(
            global::System.Drawing.Color color,
            global::System.Drawing.Color background)
        {
            if (color.A == 255)
            {
                return color;
            }

            int alpha = color.A;
            int inverse = 255 - alpha;

            return global::System.Drawing.Color.FromArgb(
                255,
                (color.R * alpha + background.R * inverse) / 255,
                (color.G * alpha + background.G * inverse) / 255,
                (color.B * alpha + background.B * inverse) / 255);
        }
    }
}
