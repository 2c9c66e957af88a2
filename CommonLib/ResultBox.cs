/*
 * Builds and shows a modal WinForms message box whose lines each carry their own brush and
 * alignment. Every public overload ends in ShowLines: plain text is split into black, left-aligned
 * lines first, while prepared line lists pass straight through. ShowLines measures the lines,
 * sizes the form from them and from the button row, paints the lines in a Paint handler, places
 * the form at the screen centre or at the mouse, and returns the clicked button's DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CommonLib
{
    /// <summary>
    /// A modal WinForms message box that draws each line in its own brush and alignment.
    /// </summary>
    public static class ResultBox
    {
        /// <summary>
        /// Where the box goes (Center: the middle of the screen; CURMOUSE: at the mouse), and,
        /// for a ResultLine, whether the text is centred (Center) or left-aligned.
        /// </summary>
        public enum CenterState
        {
            Center,
            CURMOUSE
        }

        /// <summary>
        /// Margin in pixels round the text and between buttons; the button size is fixed, whatever
        /// the caption.
        /// </summary>
        private const int PAD = 12;
        private const int BUTTON_WIDTH = 88;
        private const int BUTTON_HEIGHT = 28;

        public static DialogResult ShowError(string aMessage)
        {
            return Show("Error", aMessage);
        }

        public static DialogResult ShowError(List<string> aMessages)
        {
            // The messages are joined with "\n" so that Show splits them back into one line each.
            return Show("Error", string.Join("\n", aMessages));
        }

        public static DialogResult Show(string aCaption, string aMessage)
        {
            return Show(aCaption, aMessage, null, false, CenterState.Center, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Shows the message, one line per line break, left-aligned in black.
        /// aTopMost keeps the box above all other windows.
        /// </summary>
        public static DialogResult Show(string aCaption, string aMessage, IWin32Window aOwner,
            bool aTopMost, CenterState aPlace, MessageBoxButtons aButtons)
        {
            // Both "\r\n" and "\n" break a line; "\r\n" comes first so that a Windows line ending
            // does not leave a stray "\r". None keeps empty lines as blank rows.
            List<ResultLine> lines = aMessage.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Select(s => new ResultLine(s, Brushes.Black)).ToList();
            return ShowLines(aCaption, lines, aOwner, aTopMost, aPlace, aButtons, null);
        }

        /// <summary>
        /// Shows the lines in aFont at the centre of the screen.
        /// aTopMost keeps the box above all other windows.
        /// </summary>
        public static DialogResult Show(string aCaption, List<ResultLine> aLines,
            IWin32Window aOwner, bool aTopMost, MessageBoxButtons aButtons, Font aFont)
        {
            return ShowLines(aCaption, aLines, aOwner, aTopMost, CenterState.Center, aButtons,
                aFont);
        }

        private static DialogResult[] ButtonResults(MessageBoxButtons aButtons)
        {
            switch (aButtons)
            {
                case MessageBoxButtons.OKCancel:
                    return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo:
                    return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel:
                    return new[] { DialogResult.Retry, DialogResult.Cancel };
                // MessageBoxButtons.OK and any value not listed above give a single OK button.
                default:
                    return new[] { DialogResult.OK };
            }
        }

        /// <summary>
        /// Builds the form, sized to the lines and buttons, and shows it modally. A null font
        /// means the normal message box font.
        /// </summary>
        private static DialogResult ShowLines(string aCaption, List<ResultLine> aLines,
            IWin32Window aOwner, bool aTopMost, CenterState aPlace, MessageBoxButtons aButtons,
            Font aFont)
        {
            Font font = aFont ?? SystemFonts.MessageBoxFont;
            int lineHeight = font.Height;
            float[] widths;
            // The 1x1 bitmap only supplies a Graphics to measure with, and it is disposed before
            // the form exists.
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                widths = aLines.Select(l => g.MeasureString(l.TextValue, font).Width).ToArray();
            }

            DialogResult[] results = ButtonResults(aButtons);
            // For example, three buttons take 3*88 + 2*12 = 288 pixels.
            int buttonsWidth = results.Length * BUTTON_WIDTH + (results.Length - 1) * PAD;
            // DefaultIfEmpty(0) makes an empty line list measure 0 wide, where Max would throw on
            // an empty sequence.
            int textWidth = (int)Math.Ceiling(widths.DefaultIfEmpty(0).Max());
            int clientWidth = Math.Max(textWidth, buttonsWidth) + 2 * PAD;
            int buttonTop = PAD + aLines.Count * lineHeight + PAD;

            using (Form form = new Form())
            {
                form.Text = aCaption;
                // The form and its buttons use the system font; only the painted lines use font.
                form.Font = SystemFonts.MessageBoxFont;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.MaximizeBox = false;
                form.MinimizeBox = false;
                form.ShowInTaskbar = false;
                form.TopMost = aTopMost;
                form.BackColor = SystemColors.Window;
                form.ClientSize = new Size(clientWidth, buttonTop + BUTTON_HEIGHT + PAD);

                // The button row is centred, e.g. (324 - 288) / 2 = 18 when the text is the wider
                // part.
                int x = (clientWidth - buttonsWidth) / 2;
                foreach (DialogResult r in results)
                {
                    Button b = new Button();
                    // The caption is the enum name, e.g. "Yes" or "Retry".
                    b.Text = r.ToString();
                    b.DialogResult = r;
                    b.UseVisualStyleBackColor = true;
                    b.SetBounds(x, buttonTop, BUTTON_WIDTH, BUTTON_HEIGHT);
                    form.Controls.Add(b);
                    x += BUTTON_WIDTH + PAD;
                }
                // Enter presses the first button added, so OK, Yes, Abort or Retry.
                form.AcceptButton = (Button)form.Controls[0];
                // Esc answers Cancel, or closes a one-button box like OK.
                form.CancelButton = results.Length == 1 ? (Button)form.Controls[0]
                    : form.Controls.Cast<Button>()
                        .FirstOrDefault(b => b.DialogResult == DialogResult.Cancel);

                form.Paint += (sender, e) =>
                {
                    // NoWrap keeps each line to a single row, matching the height reserved for it
                    // above.
                    using (StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap))
                    {
                        for (int i = 0; i < aLines.Count; i++)
                        {
                            ResultLine line = aLines[i];
                            fmt.Alignment = line.CenteredValue ? StringAlignment.Center
                                : StringAlignment.Near;
                            // Every line gets the full text width, so a centred line is centred
                            // across the box, not within its own measured width.
                            RectangleF rect = new RectangleF(PAD, PAD + i * lineHeight,
                                clientWidth - 2 * PAD, lineHeight);
                            e.Graphics.DrawString(line.TextValue, font, line.BrushValue, rect, fmt);
                        }
                    }
                };

                if (aPlace == CenterState.CURMOUSE)
                {
                    Point pos = Cursor.Position;
                    Rectangle area = Screen.FromPoint(pos).WorkingArea;
                    form.StartPosition = FormStartPosition.Manual;
                    // The box's top left goes to the cursor, pulled back so that the whole form
                    // fits the working area; Max is applied last, so a form larger than the area
                    // keeps its left and top edges visible.
                    form.Location = new Point(
                        Math.Max(area.Left, Math.Min(pos.X, area.Right - form.Width)),
                        Math.Max(area.Top, Math.Min(pos.Y, area.Bottom - form.Height)));
                }
                else
                {
                    form.StartPosition = FormStartPosition.CenterScreen;
                }
                // The using block disposes the form once the dialog closes; aFont is left to the
                // caller.
                return form.ShowDialog(aOwner);
            }
        }
    }
}
