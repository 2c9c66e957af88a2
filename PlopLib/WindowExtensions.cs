using System.Windows;

namespace PlopLib
{
    public static class WindowExtensions
    {
        /// <summary>
        /// This is never set to false, so the explicit Width and Height are
        /// always preferred.
        /// </summary>
        static bool m_firstTime = true;

        public static void CenterInScreen(this Window window)
        {
            double width = window.ActualWidth;
            double height = window.ActualHeight;

            // WINDOW IS NOT LATEST WIDTH / HEIGHT BEFORE OPEN IS CALLED
            if (m_firstTime)
            {
                // Width and Height are NaN when the window sizes to its content, so the actual
                // size is kept in that case.
                if (!double.IsNaN(window.Width))
                    width = window.Width;
                if (!double.IsNaN(window.Height))
                    height = window.Height;
            }

            window.Left = (SystemParameters.WorkArea.Width - width) / 2 + SystemParameters.WorkArea.Left;
            window.Top = (SystemParameters.WorkArea.Height - height) / 2 + SystemParameters.WorkArea.Top;

        }
    }
}
