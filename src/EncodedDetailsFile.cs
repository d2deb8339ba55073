using System.IO;
using System.Text.RegularExpressions;

namespace Fendavex.EmailFile
{
    /// <summary>
    /// Reads the details encoded in a file name as bracketed tokens before the extension, in any
    /// order: [to=ADDRESS] gives the recipient, [from=NAME] the sender, and [print] asks for a
    /// print. For example "Quote 1042 [to=jane@example.com] [from=sales] [print].pdf".
    /// </summary>
    public class EncodedDetailsFile
    {
        private static readonly Regex Token = new Regex(@"\[(?:to=(?<to>[^\]]*)|from=(?<from>[^\]]*)|(?<print>print))\]");

        public EncodedDetailsFile(string filePath)
        {
            string fileName = Path.GetFileName(filePath);
            string name = Path.GetFileNameWithoutExtension(fileName);

            Recipient = string.Empty;
            Sender = string.Empty;
            foreach (Match match in Token.Matches(name))
            {
                if (match.Groups["to"].Success)
                    Recipient = match.Groups["to"].Value;
                else if (match.Groups["from"].Success)
                    Sender = match.Groups["from"].Value;
                else
                    DoPrint = true;
            }

            // The same folder and extension, with the tokens and the spaces they leave at either
            // end of the name removed.
            FilePathWithoutEncodedDetails = filePath.Substring(0, filePath.Length - fileName.Length)
                + Token.Replace(name, string.Empty).Trim(' ') + Path.GetExtension(fileName);
        }

        public string Recipient { get; private set; }

        public string Sender { get; private set; }

        public bool DoPrint { get; private set; }

        public string FilePathWithoutEncodedDetails { get; private set; }
    }
}
