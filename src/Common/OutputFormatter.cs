namespace TourneyManager.Common
{
    using System;

    /// <summary>
    /// Outputs in either BBcode, HTML, or plain text, for clipboarsd or whatevs
    /// </summary>
    public class OutputFormatter
    {
        /// <summary>
        /// The format the output is written in
        /// </summary>
        private ClipboardCopyFormat clipboardCopyFormat;

        /// <summary>
        /// Create a formatter for the given format
        /// </summary>
        /// <param name="clipboardCopyFormat">The format to output in</param>
        public OutputFormatter(ClipboardCopyFormat clipboardCopyFormat)
        {
            // The format is fixed for the lifetime of this formatter.
            this.clipboardCopyFormat = clipboardCopyFormat;
        }

        #region Function

        /// <summary>
        /// Change the size of the text
        /// </summary>
        /// <param name="input">The text</param>
        /// <param name="size">The size</param>
        /// <returns>The sized text</returns>
        public string Size(string input, int size)
        {
            if (this.clipboardCopyFormat == ClipboardCopyFormat.BBCode)
            {
                return (input);
            }
            return input;
        }

        /// <summary>
        /// Make the text bold
        /// </summary>
        /// <param name="input">The text</param>
        /// <returns>The bold text</returns>
        public string Bold(string input)
        {
            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    // For example "Level 1" becomes "[b]Level 1[/b]". Text and HTML return the
                    // text unchanged.
                    return (string.Format("[b]{0}[/b]", input));
                case ClipboardCopyFormat.Text:
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return input;
        }

        /// <summary>
        /// Output a newline
        /// </summary>
        /// <returns>A newline</returns>
        public string NewLine()
        {
            // The same in every format. CodeStart and CodeEnd append it after their tags.
            return Environment.NewLine;
        }

        /// <summary>
        /// Output a code opening
        /// </summary>
        /// <returns>The code opening</returns>
        public string CodeStart()
        {
            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    // The newline makes the code content start on its own line. Other formats
                    // return an empty string, so callers can concatenate without checking the
                    // format.
                    return (string.Format("[code]{0}", NewLine()));
                case ClipboardCopyFormat.Text:
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Output a code ending
        /// </summary>
        /// <returns>The code ending</returns>
        public string CodeEnd()
        {
            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    // The trailing newline keeps whatever follows off the closing tag's line.
                    return (string.Format("[/code]{0}", NewLine()));
                case ClipboardCopyFormat.Text:
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Output a color start
        /// </summary>
        /// <param name="input">The color</param>
        /// <returns>The color start</returns>
        public string ColorStart(string input)
        {
            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    // The color is inserted as given, for example "red" gives "[color=red]". It
                    // needs a matching ColorEnd.
                    return (string.Format("[color={0}]", input));
                case ClipboardCopyFormat.Text:
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Output a color end
        /// </summary>
        /// <returns>The color end</returns>
        public string ColorEnd()
        {
            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    return ("[/color]");
                case ClipboardCopyFormat.Text:
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Output a link to my site
        /// </summary>
        /// <returns>The link</returns>
        public string MadeWithLink()
        {
            // Starts empty, so HTML and any format without a case return an empty string.
            string output = string.Empty;

            switch (this.clipboardCopyFormat)
            {
                case ClipboardCopyFormat.BBCode:
                    // BBCode puts the address behind the link text. Plain text has no markup, so
                    // it spells the address out.
                    output = "Made with [url=http://www.feltline.example]Feltline Tourney Manager[/url]";
                    break;
                case ClipboardCopyFormat.Text:
                    output = "Made with Feltline Tourney Manager - http://feltline.example";
                    break;
                case ClipboardCopyFormat.HTML:
                    break;
            }
            return output;
        }

        #endregion
    }
}
