using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Xml.Serialization;
using System.Resources;
using Zalnodor;
using Zalnodor.Controls;

namespace Zalnodor
{
    /*
     * The following table shows the methods that are exposed by a ToolStripProfessionalRenderer class. 

     * Method	Used to
     * OnRenderArrow	Draw the arrow displayed on the menu items of ToolStrip controls. (for example: Edit > Paste Special > )
     * OnRenderButtonBackground	Draw the button background on a ToolStripButton.
     * OnRenderDropDownButtonBackground	Draw the button background on a ToolStripDropDownButton.
     * OnRenderGrip	Draw the grip displayed on ToolStrip controls.
     * OnRenderImageMargin	Draw the margin displayed on the left side of ToolStripDropDown controls. (for example: File > Open > My Documents or any other folder)
     * OnRenderItemBackground	Draw the background of any item hosted on a ToolStrip control.
     * OnRenderItemCheck	Draw a checked item on a ToolStripMenuItem control. (for example: MainFrame > MainMenu > View)
     * OnRenderItemImage	Draw the image displayed on any item hosted on a ToolStrip control.
     * OnRenderItemText	Draw the text displayed on any item hosted on a ToolStrip control.
     * OnRenderLabelBackground	Draw the background of a ToolStripLabel control.
     * OnRenderMenuItemBackground	Draw the background of a ToolStripMenuItem control.(for example: File > Open > My Documents or any other folder)
     * OnRenderOverflowButtonBackground	Draw the background of the overflow button displayed on a ToolStrip control that can accomodate more buttons, items and controls than it is currently showing (for example , TopToolStrip header bar).
     * OnRenderSeparator	Draws the separator displayed on the ToolStrip controls
     * OnRenderSplitButtonBackground	Draws the background of a ToolStripSplitButton control.
     * OnRenderStatusStripSizingGrip	Draws the sizing grip or resizing handle displayed on the StatusStrip control.
     * OnRenderToolStripBackground	Draws the background of a ToolStrip control.
     * OnRenderToolStripBorder	Draws the border of a ToolStrip control.
     * OnRenderToolStripContentPanelBackground	Draws the background of a ToolStripContentPanel control.
     * OnRenderToolStripPanelBackground	Draws the background of a ToolStripPanel control.
     * OnRenderToolStripStatusLabelBackground	Draws the background of a ToolStripStatusLabel control.
    */
    public class IxdavoToolStripRenderer : ToolStripRenderer
    {
        /// <summary>
        /// Default menu background, used for drop-down and context menu backgrounds and for menu
        /// items that are not selected.
        /// </summary>
        private Color _menuBackColor = Color.White;
        private Color _menuBorderColor = Color.FromArgb(181, 181, 181);
        private Color _borderColor = Color.FromArgb(58, 58, 58);


        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
        {
            // Strip types are matched by their short type name, not by type, so a subclass or a
            // renamed class falls through to the next branch and gets the default menu background.
            if (e.ToolStrip.GetType().Name.Equals("IxdavoHeaderStrip"))
            {
                // The cast is safe only while the class whose short name is "IxdavoHeaderStrip"
                // is this IxdavoHeaderStrip.
                IxdavoHeaderStrip vIxdavoHeaderStrip = (IxdavoHeaderStrip)e.ToolStrip;
                if (vIxdavoHeaderStrip.IsActive == true)
                {
                    // The two Black colors are placeholders; InterpolationColors below replaces
                    // them entirely.
                    using (LinearGradientBrush brush = new LinearGradientBrush(e.AffectedBounds, Color.Black, Color.Black, LinearGradientMode.Vertical))
                    {
                        // Create a ColorBlend and add an array of Color and the relative positions of those colors.
                        // The array of colors and the array of relative positions must be the same length.
                        // The first color should be in position 0.0 and the last color in position 1.0.
                        ColorBlend colorBlend = new ColorBlend();
                        colorBlend.Colors = new Color[] { Color.FromArgb(219, 180, 201), Color.FromArgb(193, 32, 95), Color.FromArgb(237, 202, 222) };
                        // The active bar peaks at 30% of its height, so the strongest color sits
                        // near the top of the bar.
                        colorBlend.Positions = new float[] { 0.0f, 0.3f, 1.0f };
                        brush.InterpolationColors = colorBlend;
                        e.Graphics.FillRectangle(brush, e.AffectedBounds);
                    }
                }
                else // if IsActive == false
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(e.AffectedBounds, Color.Black, Color.Black, LinearGradientMode.Vertical))
                    {
                        // Create a ColorBlend and add an array of Color and the relative positions of those colors.
                        // The array of colors and the array of relative positions must be the same length.
                        // The first color should be in position 0.0 and the last color in position 1.0.
                        ColorBlend colorBlend = new ColorBlend();
                        colorBlend.Colors = new Color[] { Color.FromArgb(99, 99, 99), Color.FromArgb(0, 8, 16), Color.FromArgb(0, 38, 62) };
                        // The inactive bar uses its middle color at the halfway point.
                        colorBlend.Positions = new float[] { 0.0f, 0.5f, 1.0f };
                        brush.InterpolationColors = colorBlend;
                        e.Graphics.FillRectangle(brush, e.AffectedBounds);
                    }
                }
            }
            else if (e.ToolStrip.GetType().Name.Equals("IxdavoStatusStrip"))
            {
                e.Graphics.FillRectangle(Brushes.White, e.AffectedBounds);
            }
            else if (e.ToolStrip.GetType().Name.Equals("MenuStrip"))
            {
                e.Graphics.FillRectangle(Brushes.White, e.AffectedBounds);
            }
            else if (e.ToolStrip.GetType().Name.Equals("ToolStrip")) // toolStrip buttons
            {
                e.Graphics.FillRectangle(Brushes.White, e.AffectedBounds);
                if (e.ToolStrip.BackgroundImage != null)
                {
                    // The background image is drawn at a fixed 273x46 from the top-left corner and
                    // is not scaled to the strip size.
                    e.Graphics.DrawImage(e.ToolStrip.BackgroundImage, new Rectangle(0, 0, 273, 46));
                }
                #region draw search bar
                // The search bar is assembled from separate items: a text box, delete button,
                // favorite label and item list. Only their top and bottom edges are drawn here,
                // each at y 10 to 34. The end pieces add the rounded left and right sides, which
                // makes them look like one box.
                if (e.ToolStrip.Items.ContainsKey("searchBar_SearchText"))
                {
                    ToolStripItem searchBar_SearchText = e.ToolStrip.Items["searchBar_SearchText"];
                    if (searchBar_SearchText.Visible.Equals(true))
                    {
                        using (Pen pen = new Pen(_borderColor))
                        {
                            // Item X and width are used, but Y and height are fixed (10, 24), so
                            // the outline stays at that height whatever the item's own height.
                            Rectangle searchBar_SearchBoxRect = new Rectangle(searchBar_SearchText.Bounds.X, 10, searchBar_SearchText.Bounds.Width, 24);
                            e.Graphics.DrawLine(pen, new Point(searchBar_SearchBoxRect.X, searchBar_SearchBoxRect.Y), new Point(searchBar_SearchBoxRect.X + searchBar_SearchBoxRect.Width, searchBar_SearchBoxRect.Y));
                            e.Graphics.DrawLine(pen, new Point(searchBar_SearchBoxRect.X, searchBar_SearchBoxRect.Y + searchBar_SearchBoxRect.Height), new Point(searchBar_SearchBoxRect.X + searchBar_SearchBoxRect.Width, searchBar_SearchBoxRect.Y + searchBar_SearchBoxRect.Height));
                        }
                    }
                }

                // Unlike the other search bar items, this outline is drawn even when the delete
                // button is hidden.
                if (e.ToolStrip.Items.ContainsKey("searchBar_DeleteButton"))
                {
                    ToolStripItem searchBar_DeleteButton = e.ToolStrip.Items["searchBar_DeleteButton"];
                    using (Pen pen = new Pen(_borderColor))
                    {
                        Rectangle searchBar_FavariteLabelRect = new Rectangle(searchBar_DeleteButton.Bounds.X, 10, searchBar_DeleteButton.Bounds.Width, 24);
                        // Open path forming the left end of the box: it runs along the top edge
                        // from right to left, cuts the corners 2 px, goes down the left side, then
                        // back right along the bottom. With X=100 and Width=20 it runs (120,10) to
                        // (102,10), (100,12), (100,32), (102,34) and (120,34).
                        Point[] points ={
						new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y),
						new Point(searchBar_FavariteLabelRect.X + 2, searchBar_FavariteLabelRect.Y),
						new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y + 2),
						new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height - 2),
						new Point(searchBar_FavariteLabelRect.X + 2, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height),
						new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height)
					};
                        e.Graphics.DrawLines(pen, points);
                    }
                }

                if (e.ToolStrip.Items.ContainsKey("searchBar_SearchFavariteLabel"))
                {
                    ToolStripItem searchBar_SearchFavariteLabel = e.ToolStrip.Items["searchBar_SearchFavariteLabel"];
                    if (searchBar_SearchFavariteLabel.Visible == true)
                    {
                        using (Pen pen = new Pen(_borderColor))
                        {
                            Rectangle searchBar_FavariteLabelRect = new Rectangle(searchBar_SearchFavariteLabel.Bounds.X, 10, searchBar_SearchFavariteLabel.Bounds.Width, 24);
                            e.Graphics.DrawLine(pen, new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y), new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y));
                            e.Graphics.DrawLine(pen, new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height), new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height));
                        }
                    }
                }

                if (e.ToolStrip.Items.ContainsKey("searchBar_SelectItemList"))
                {
                    ToolStripItem searchBar_SelectItemList = e.ToolStrip.Items["searchBar_SelectItemList"];
                    if (searchBar_SelectItemList.Visible == true)
                    {
                        using (Pen pen = new Pen(_borderColor))
                        {
                            Rectangle searchBar_FavariteLabelRect = new Rectangle(searchBar_SelectItemList.Bounds.X, 10, searchBar_SelectItemList.Bounds.Width, 24);
                            // Mirror of the delete button outline: it forms the right end of the
                            // box, with the 2 px cut corners on the right.
                            Point[] points ={
							new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y),
							new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width - 2, searchBar_FavariteLabelRect.Y),
							new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y + 2),
							new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height - 2),
							new Point(searchBar_FavariteLabelRect.X + searchBar_FavariteLabelRect.Width - 2, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height),
							new Point(searchBar_FavariteLabelRect.X, searchBar_FavariteLabelRect.Y + searchBar_FavariteLabelRect.Height)
						};
                            e.Graphics.DrawLines(pen, points);
                        }
                    }
                }
                #endregion
            }
            else // ContextMenuStrip, ToolStripDropDownMenu
            {
                using (System.Drawing.SolidBrush backcolorBrush = new SolidBrush(_menuBackColor))
                {
                    e.Graphics.FillRectangle(backcolorBrush, e.AffectedBounds);
                }
            }

            // The base renderer is still called after the custom fill, so it can draw on top of
            // it.
            base.OnRenderToolStripBackground(e);
        }

        /// <summary>
        /// IxdavoToolStripButton images are picked by state, in priority order disabled, pressed,
        /// hover, normal. If the image for the current state is null, nothing is drawn and there is
        /// no fallback to another image.
        /// </summary>
        protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
        {
            if (e.Item.GetType().Name.Equals("IxdavoToolStripButton"))
            {
                IxdavoToolStripButton vIxdavoToolStripButton = (IxdavoToolStripButton)e.Item;

                if (e.Item.Enabled.Equals(false))
                {
                    if (vIxdavoToolStripButton.InactiveButtonImage != null)
                    {
                        // The inactive image is still passed through DrawImageDisabled, so it is
                        // drawn greyed.
                        ControlPaint.DrawImageDisabled(e.Graphics, vIxdavoToolStripButton.InactiveButtonImage, e.ImageRectangle.X, e.ImageRectangle.Y, Color.FromArgb(0, 0, 0, 0));
                    }
                }
                else if (e.Item.Pressed)
                {
                    if (vIxdavoToolStripButton.PressedButtonImage != null)
                    {
                        e.Graphics.DrawImage(vIxdavoToolStripButton.PressedButtonImage, e.ImageRectangle);
                    }
                }
                else if (e.Item.Selected)
                {
                    if (vIxdavoToolStripButton.HoverButtonImage != null)
                    {
                        e.Graphics.DrawImage(vIxdavoToolStripButton.HoverButtonImage, e.ImageRectangle);
                    }
                }
                else // Normal Button Image
                {
                    if (vIxdavoToolStripButton.NormalButtonImage != null)
                        e.Graphics.DrawImage(vIxdavoToolStripButton.NormalButtonImage, e.ImageRectangle);
                }
            }
            else
            {
                base.OnRenderItemImage(e);
            }
        }

        /// <summary>
        /// Header bar labels are recognised by item name. Adding a new header label means adding
        /// its name here, or it gets the menu text colors.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if ((e.Item.Name == "headerStrip_Library_Label")
                || (e.Item.Name == "headerStrip_Target_Label")
                || (e.Item.Name == "hederBarReplaceListLabel")
                || (e.Item.Name == "hederBarCandidateListLabel")
                || (e.Item.Name == "DataGridLabel")
                || (e.Item.Name == "ArtistLabel")
                || (e.Item.Name == "AlbumLabel")
                )
            {
                // This cast assumes every listed label sits on a IxdavoHeaderStrip; a label with
                // that name on any other owner throws InvalidCastException. Both branches set
                // white.
                if (((IxdavoHeaderStrip)e.Item.Owner).IsActive == true)
                {
                    e.TextColor = Color.White;
                }
                else
                {
                    e.TextColor = Color.White;
                }
            }
            else // if item is not label for header bar
            {
                // Selected menu items get white text to contrast with the dark gradient background
                // from OnRenderMenuItemBackground.
                bool vIsSelectedMenuItem = IsSelectedMenuItem(e.Item);
                if (vIsSelectedMenuItem)
                {
                    e.TextColor = Color.White;
                }
                else
                {
                    e.TextColor = Color.Black;
                }
            }

            base.OnRenderItemText(e);
        }

        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {

            // Draw a horizontal separator through the middle of the ToolStrip.
            int VertMidPoint = e.Item.Bounds.Height / 2;
            // The line starts at x 30 so that it does not run through the image margin on the left
            // of the menu.
            Point p1 = new Point(30, VertMidPoint);
            Point p2 = new Point(e.Item.Bounds.Width, VertMidPoint);

            using (Pen pen = new Pen(_menuBorderColor))
            {
                e.Graphics.DrawLine(pen, p1, p2);
            }

            base.OnRenderSeparator(e);
        }

        /// <summary>
        /// Selected items, and top-level menus whose drop-down is open, get a horizontal gradient
        /// with a white frame. All other items are filled with the plain menu background.
        /// </summary>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            bool vIsSelectedMenuItem = IsSelectedMenuItem(e.Item);

            if (vIsSelectedMenuItem)
            {
                Rectangle rect = new Rectangle(0, 0, e.Item.Bounds.Width, e.Item.Bounds.Height);

                using (LinearGradientBrush brush =
                    new LinearGradientBrush(rect, Color.FromArgb(39, 0, 61),
                    Color.FromArgb(146, 138, 253), LinearGradientMode.Horizontal))
                {
                    // The fill is inset 2 px on the left and 1 px on the right and bottom, which
                    // leaves room for the white frame drawn next.
                    e.Graphics.FillRectangle(brush, 2, 0, rect.Width - 3, rect.Height - 1);

                    e.Graphics.DrawRectangle(Pens.White, 2, 0, e.Item.Width - 3, e.Item.Height - 1);
                }
            }
            else
            {
                using (SolidBrush backcolorBrush = new SolidBrush(_menuBackColor))
                {
                    e.Graphics.FillRectangle(backcolorBrush, e.Item.Bounds);
                }
            }

            base.OnRenderMenuItemBackground(e);
        }

        /// <summary>
        /// Matched by the type name "IxdavoToolStripSpitButton". Its state order differs from
        /// OnRenderItemImage: pressed and hover are checked before disabled. If the image for the
        /// current state is null, the item's own Image is kept.
        /// </summary>
        protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
        {
            if (e.Item.GetType().Name.Equals("IxdavoToolStripSpitButton"))
            {
                Image buttonImage = e.Item.Image;
                IxdavoToolStripSpitButton vIxdavoToolStripSpitButton = (IxdavoToolStripSpitButton)e.Item;
                if (e.Item.Pressed)
                {
                    if (vIxdavoToolStripSpitButton.PressedButtonImage != null)
                    {
                        buttonImage = vIxdavoToolStripSpitButton.PressedButtonImage;
                    }
                }
                else if (e.Item.Selected)
                {
                    if (vIxdavoToolStripSpitButton.HoverButtonImage != null)
                    {
                        buttonImage = vIxdavoToolStripSpitButton.HoverButtonImage;
                    }
                }
                else if (e.Item.Enabled.Equals(false))
                {
                    if (vIxdavoToolStripSpitButton.InactiveButtonImage != null)
                    {
                        buttonImage = vIxdavoToolStripSpitButton.InactiveButtonImage;
                    }

                }
                else // Normal Button Image
                {
                    if (vIxdavoToolStripSpitButton.NormalButtonImage != null)
                    {
                        buttonImage = vIxdavoToolStripSpitButton.NormalButtonImage;
                    }
                }
                if (buttonImage != null)
                {
                    // This centers the image vertically using halves rounded down by the shifts.
                    // With Height 24 and an image 16 high, yLoc is 12 - 8 = 4. An image taller
                    // than the item gives a negative yLoc.
                    int yLoc = (e.Item.Height >> 1) - (buttonImage.Height >> 1);
                    Rectangle splitbuttonRect = new Rectangle(0, yLoc, buttonImage.Width, buttonImage.Height);
                    e.Graphics.DrawImage(buttonImage, splitbuttonRect);
                }
            }

            base.OnRenderSplitButtonBackground(e);
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            if (e.ToolStrip.GetType().Name.Equals("IxdavoHeaderStrip"))
            {
                using (Pen pen = new Pen(_borderColor))
                {
                    // Width and height are reduced by 1 because DrawRectangle draws one pixel past
                    // the given size; this keeps the right and bottom edges inside the bounds.
                    e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1));
                }
            }
            else if (e.ToolStrip.GetType().Name.Equals("ToolStripDropDownMenu")) // root menu border of File, Edit, Play, Tool, Help
            {
                using (Pen pen = new Pen(_menuBorderColor))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1));
                }
            }
            else if (e.ToolStrip.GetType().Name.Equals("ContextMenuStrip")) // context menu border
            {
                using (Pen pen = new Pen(_menuBorderColor))
                {
                    e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, e.AffectedBounds.Width - 1, e.AffectedBounds.Height - 1));
                }
            }
            base.OnRenderToolStripBorder(e);
        }

        /// <summary>
        /// Returns true when the item is selected. For the five top-level main menus it also
        /// returns true while their drop-down is open, which is taken to be when the first
        /// drop-down item is visible. A top-level menu with no drop-down items counts as selected
        /// only when Selected is true.
        /// </summary>
        private bool IsSelectedMenuItem(ToolStripItem item)
        {
            bool vIsSelectedMenuItem = item.Selected;
            switch (item.Name)
            {
                case "mainMenu_FileMenu":
                case "mainMenu_EditMenu":
                case "mainMenu_PlayMenu":
                case "mainMenu_ToolMenu":
                case "mainMenu_HelpMenu":
                    {
                        // Cast by name, so any item given one of these names must be a
                        // ToolStripMenuItem.
                        ToolStripMenuItem vLabelItem = (ToolStripMenuItem)item;
                        if ((!vIsSelectedMenuItem) && (vLabelItem.DropDownItems.Count > 0) && (vLabelItem.DropDownItems[0].Visible == true))
                        {
                            vIsSelectedMenuItem = true;
                        }
                    }
                    break;
            }
            return vIsSelectedMenuItem;
        }

    }
}
