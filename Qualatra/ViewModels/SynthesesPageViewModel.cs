/*
 * Builds the HTML for the syntheses page from a template file named by the SyntheseLabel passed in
 * at navigation. Initialize reads the template and lets SyntheseParse replace each <$name$> holder
 * according to its extension: raw data file text for .json and .arr, key/value substitutions for
 * .gph, and another template for .html. It then fills the bracketed app directory, description and
 * title holders and blanks the theme holder. Data files are read from the synth data directory
 * through ReadFile, and templates from the synth template directory. The finished text goes into
 * HtmlSource.Html; if the template is missing, HtmlSource stays empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Qualatra.Core.Entities.Extra;
using Qualatra.Core.Helpers;
using Qualatra.Core.Services;
using Qualatra.Infrastructure.Interfaces;
using Qualatra.Infrastructure.ViewModels;

namespace Qualatra.ViewModels
{
    public class SynthesesPageViewModel : NavigationViewModel
    {
        /// <summary>
        /// The match is lazy, so "&lt;$a.json$&gt; x &lt;$b.arr$&gt;" yields two holders instead of
        /// one match spanning both.
        /// </summary>
        public const string HolderPattern = @"<\$(.*?)\$>";
        public const string StartHolder = "<$";
        public const string EndHolder = "$>";

        public const string appDirHolder = "[%appdir%]";
        public const string descriptionHolder = "[%description%]";
        public const string titleHolder = "[%title%]";
        public const string themeHolder = "[%theme%]";

        public const string objFile = ".json";
        public const string listFile = ".arr";
        public const string gphFile = ".gph";
        public const string nestedFile = ".html";

        private readonly IFileHelper fileHelper;

        private SyntheseLabel syntheseLabel;

        private Xamarin.Forms.HtmlWebViewSource htmlSource;

        private ObservableCollection<string> data;

        public SynthesesPageViewModel(IDependencyAg dependencyAg) :
                base(dependencyAg.NavigationService, dependencyAg.AppSettings)
        {
            fileHelper = dependencyAg.FileHelper;
            Title = Constants.TitleSyntheses;
            // Created here so the view has a source even when Initialize finds no template.
            HtmlSource = new Xamarin.Forms.HtmlWebViewSource();
        }

        protected override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Navigation must carry a SyntheseLabel under Constants.DataParam; a missing key or a
            // null value throws, and a value of another type fails the cast.
            if (!parameters.ContainsKey(Constants.DataParam)) throw new ArgumentNullException(Constants.DataCannotBeNull);
            SyntheseLabel = (SyntheseLabel)parameters[Constants.DataParam];

            if (SyntheseLabel == null) throw new ArgumentNullException(Constants.DataCannotBeNull);

            string templFile = Path.Combine(fileHelper.GetSynthTemplDir(), SyntheseLabel.Filename);
            if (File.Exists(templFile))
            {
                string html = File.ReadAllText(templFile);
                html = SyntheseParse(html);

                String appdir = fileHelper.GetSynthesesDir();
                // Adds a trailing separator so that text written right after [%appdir%] in a
                // template ends up inside the directory path.
                if (!appdir.EndsWith(System.IO.Path.DirectorySeparatorChar))
                {
                    appdir += System.IO.Path.DirectorySeparatorChar;
                }

                // These replacements run after SyntheseParse, so bracket holders inside inserted
                // data or nested templates are filled too.
                html = html.Replace(appDirHolder, appdir);
                html = html.Replace(descriptionHolder, SyntheseLabel.Description);
                html = html.Replace(titleHolder, SyntheseLabel.Label);
                html = LinkParse(html);

                HtmlSource.Html = html;
            }
        }

        private string LinkParse(string html)
        {
            return html.Replace(themeHolder, string.Empty);
        }
        public SyntheseLabel SyntheseLabel
        {
            get => syntheseLabel;
            set => SetProperty(ref syntheseLabel, value);
        }

        public Xamarin.Forms.HtmlWebViewSource HtmlSource
        {
            get => htmlSource;
            set => SetProperty(ref htmlSource, value);
        }

        /// <summary>
        /// Created on first access; this class never fills it.
        /// </summary>
        public ObservableCollection<string> Data => data ?? (data = new ObservableCollection<string>());

        private string SyntheseParse(string html)
        {
            // The matches are copied to a list before html is reassigned. A holder that appears
            // twice gives two matches, but the first Replace already removes every copy. Holders
            // with other extensions stay in the output, and holders that arrive inside inserted
            // .json or .arr text are not expanded.
            foreach (var match in Regex.Matches(html, HolderPattern).Cast<Match>().Select(a => a.Value).ToList())
            {
                string nonHolder = match.Replace(StartHolder, "").Replace(EndHolder, "");
                if (nonHolder.EndsWith(objFile))
                {
                    html = ReadObjFile(match, nonHolder, html);
                }
                else if (nonHolder.EndsWith(listFile))
                {
                    html = ReadListFile(match, nonHolder, html);
                }
                else
                {
                    if (nonHolder.EndsWith(gphFile))
                    {
                        html = ReadReportFile(match, nonHolder, html);
                    }
                    else if (nonHolder.EndsWith(nestedFile))
                    {
                        html = html.Replace(match, ReadNestedFile(nonHolder));
                    }
                }
            }
            return html;
        }

        /// <summary>
        /// The .gph file holds a JSON object whose property names are replaced literally across the
        /// whole html. For example, {"%total%": 12} turns every "%total%" into "12". If the JSON
        /// yields null, only the holder itself is removed.
        /// </summary>
        private string ReadReportFile(string match, string fileNameOfGphFile, string html)
        {
            string jsonFileName = ReadFile(fileNameOfGphFile);

            JObject jo = JsonConvert.DeserializeObject<JObject>(jsonFileName);
            if (jo != null)
            {
                foreach (var item in jo.Properties())
                {
                    html = html.Replace(item.Name.ToString(), item.Value.ToString());
                }
            }
            return html.Replace(match, string.Empty);
        }

        private string ReadNestedFile(string fileNameOfNestedHtml)
        {
            // Nested templates come from the template directory, not the data directory; a missing
            // file replaces the holder with nothing.
            string andPath = Path.Combine(fileHelper.GetSynthTemplDir(), fileNameOfNestedHtml);
            if (!File.Exists(andPath))
            {
                return string.Empty;
            }
            else
            {
                string html2 = File.ReadAllText(andPath);
                // Only one level deep: .html holders inside a nested template are left as they
                // are. Here .gph substitutions touch only the nested text.
                foreach (var match2 in Regex.Matches(html2, HolderPattern).Cast<Match>().Select(a => a.Value).ToList())
                {
                    string nonHolder2 = match2.Replace(StartHolder, "").Replace(EndHolder, "");
                    if (nonHolder2.EndsWith(gphFile))
                    {
                        html2 = ReadReportFile(match2, nonHolder2, html2);
                    }
                    else if (nonHolder2.EndsWith(objFile))
                    {
                        html2 = ReadObjFile(match2, nonHolder2, html2);
                    }
                    else if (nonHolder2.EndsWith(listFile))
                    {
                        html2 = ReadListFile(match2, nonHolder2, html2);
                    }
                }
                // Trimmed before it is put in place of the holder.
                return html2.Trim();
            }
        }

        private string ReadObjFile(string match, string fileNameOfJsonData, string html)
        {
            string jsonObjFile = ReadFile(fileNameOfJsonData);
            // Inserts the file text unchanged in place of every copy of the holder; a failed read
            // inserts nothing.
            return html.Replace(match, jsonObjFile.ToString());
        }

        /// <summary>
        /// Like ReadObjFile, this puts the raw .arr text in place of the holder.
        /// </summary>
        private string ReadListFile(string match, string fileNameOfJsonData, string html)
        {
            string arrayFile = ReadFile(fileNameOfJsonData);
            html = html.Replace(match, arrayFile.ToString());
            return html.Replace(match, string.Empty);
        }

        /// <summary>
        /// Any exception, such as a missing file or a bad path, gives an empty string, so a holder
        /// is replaced by nothing and the page does not fail.
        /// </summary>
        private string ReadFile(string fileNameOfJsonData)
        {
            try
            {
                string link = Path.Combine(fileHelper.GetSynthDataDir(), fileNameOfJsonData);
                return File.ReadAllText(link);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
