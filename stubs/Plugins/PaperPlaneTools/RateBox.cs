// Stand-in for PaperPlaneTools' rating dialog (PaperPlaneTools.RateBox): shows an Alert with rate, postpone and
// reject buttons (see Alert.HostChoose). Rating or rejecting is remembered in PlayerPrefs, after which the
// conditions are no longer met.
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBoxTextSettings
    {
        public string Title { get; set; } = "Rate this app";
        public string Message { get; set; } = "If you enjoy this app, please take a moment to rate it.";
        public string RateButtonTitle { get; set; } = "Rate";
        public string PostponeButtonTitle { get; set; } = "Later";
        public string RejectButtonTitle { get; set; } = "No, thanks";
    }

    public class RateBox
    {
        const string RatedKey = "PaperPlaneTools.RateBox.rated", RejectedKey = "PaperPlaneTools.RateBox.rejected";

        static RateBox instance;
        public static RateBox Instance => instance ?? (instance = new RateBox());

        public RateBoxTextSettings DefaultTextSettings { get; set; } = new RateBoxTextSettings();

        /// <summary>
        /// Only the rated and rejected flags are checked here, unlike the plug-in, whose check also
        /// weighs its configured conditions such as session counts and delays.
        /// </summary>
        public bool CheckConditionsAreMet() => PlayerPrefs.GetInt(RatedKey) == 0 && PlayerPrefs.GetInt(RejectedKey) == 0;

        public void Show(string title = null, string message = null, string rateButtonTitle = null, string postponeButtonTitle = null, string rejectButtonTitle = null)
        {
            if (CheckConditionsAreMet()) ForceShow(title, message, rateButtonTitle, postponeButtonTitle, rejectButtonTitle);
        }

        public void ForceShow(string title = null, string message = null, string rateButtonTitle = null, string postponeButtonTitle = null, string rejectButtonTitle = null)
        {
            RateBoxTextSettings t = DefaultTextSettings;
            var alert = new Alert(title ?? t.Title, message ?? t.Message)
                .SetPositiveButton(rateButtonTitle ?? t.RateButtonTitle, RateDialog)
                .SetNeutralButton(postponeButtonTitle ?? t.PostponeButtonTitle);
            string reject = rejectButtonTitle ?? t.RejectButtonTitle;
            if (!string.IsNullOrEmpty(reject)) alert.SetNegativeButton(reject, RejectDialog);
            alert.Show();
        }

        // The store page can't open here: rating is only remembered.
        void RateDialog() => PlayerPrefs.SetInt(RatedKey, 1);

        public void RejectDialog() => PlayerPrefs.SetInt(RejectedKey, 1);
    }
}
