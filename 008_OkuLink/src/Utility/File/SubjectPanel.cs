/*
 * Builds a fixed-size, selectable chip for one subject: a white rounded rectangle holding the
 * subject name, which a Viewbox scales to fit. The chip is 160 × 55, divided by the zoom ratio.
 * setSelected recolours it by searching the panel's own logical tree for the rectangle and the
 * text block, so it works on the elements CreateSubjectPanel built rather than on stored
 * references. The subject code is kept so callers can read it back.
 */
using log4net;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using System.Windows.Shapes;
using System.Windows.Media;

namespace OkuLink.Utility.File
{
    class SubjectPanel : StackPanel
    {
        private static readonly ILog LOGGER = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private double zoom_ratio;
        /// <summary>
        /// Holds the text block only between FindTextBlock and the recolouring in setSelected,
        /// which clears it again; the local of the same name in CreateSubjectPanel does not set it.
        /// </summary>
        private TextBlock textBlock;
        private string subjectCode;
        private bool isSelected;
        public string SubjectCode
        {
            get
            {
                return this.subjectCode;
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
        }

        /// <summary>
        /// The id is stored as SubjectCode and the name is shown as the label; the initial
        /// selection is applied once the children exist.
        /// </summary>
        public SubjectPanel(string id, string name, bool isSelected, double zoom_ratio)
        {
            this.zoom_ratio = zoom_ratio;
            this.isSelected = isSelected;
            CreateSubjectPanel(id, name);
        }

        private void CreateSubjectPanel(string id, string name)
        {
            // At zoom 1.25 the panel is 128 × 44 with a margin of 8.
            double panelWidth = 160 / zoom_ratio;
            double panelHeight = 55 / zoom_ratio;
            subjectCode = id;
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Center;
            this.Width = panelWidth;
            this.Height = panelHeight;
            this.Margin = new Thickness(10 / zoom_ratio);

            Grid grid = new Grid();
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Stretch;

            Rectangle rectangle = new Rectangle();
            rectangle.HorizontalAlignment = HorizontalAlignment.Stretch;
            rectangle.VerticalAlignment = VerticalAlignment.Stretch;
            rectangle.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));    //白色
            rectangle.RadiusX = 3;
            rectangle.RadiusY = 3;
            rectangle.StrokeThickness = 0;

            // The Viewbox scales the text uniformly to fit, so long names shrink instead of being
            // clipped, and MaxHeight keeps it within the panel height.
            Viewbox viewbox = new Viewbox();
            viewbox.Stretch = Stretch.Uniform;
            viewbox.MaxHeight = panelHeight;

            TextBlock textBlock = new TextBlock();
            textBlock.HorizontalAlignment = HorizontalAlignment.Center;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.Text = name;

            viewbox.Child = textBlock;
            grid.Children.Add(rectangle);
            grid.Children.Add(viewbox);
            this.Children.Add(grid);
            this.setSelected(isSelected);
        }

        /// <summary>
        /// A selected panel gets a dark purple fill with white text, an unselected one a white fill
        /// with black text. The text block is looked up again on each call and the field is cleared
        /// afterwards.
        /// </summary>
        public void setSelected(bool isSelected)
        {
            this.isSelected = isSelected;

            Rectangle rect = this.FindRectangleControl(this);
            FindTextBlock(this);
            if (this.isSelected)
            {
                rect.Fill = new SolidColorBrush(Color.FromArgb(255, 49, 27, 146));
                if (textBlock != null)
                {
                    textBlock.Foreground = new SolidColorBrush(Colors.White);
                    textBlock = null;
                }

            }
            else
            {
                rect.Fill = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                if (textBlock != null)
                {
                    textBlock.Foreground = new SolidColorBrush(Colors.Black);
                    textBlock = null;
                }
            }
        }

        /// <summary>
        /// Returns the first Rectangle reached by descending into the first child that is not one.
        /// In this panel the path runs StackPanel, then Grid, then the frame rectangle.
        /// </summary>
        public Rectangle FindRectangleControl(DependencyObject obj)
        {
            Rectangle rectangle = null;
            foreach (var child in LogicalTreeHelper.GetChildren(obj))
            {
                if (child is Rectangle) // Rectangleの場合は
                {
                    rectangle = (Rectangle)child;
                    return rectangle;
                }
                else if (child is DependencyObject) // 子要素を持つ場合は再帰する
                {
                    return FindRectangleControl(child as DependencyObject);
                }
            }
            return rectangle;
        }

        /// <summary>
        /// Unlike FindRectangleControl, it keeps looping after a recursive call, so siblings are
        /// searched too and a later match would overwrite the field. In this panel only the Viewbox
        /// branch holds a text block.
        /// </summary>
        private void FindTextBlock(DependencyObject obj)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(obj))
            {
                if (child is TextBlock) // TextBlockの場合は
                {
                    textBlock = (TextBlock)child;
                    return;
                }
                else if (child is DependencyObject) // 子要素を持つ場合は再帰する
                {
                    FindTextBlock(child as DependencyObject);
                }
            }
        }


    }
}
