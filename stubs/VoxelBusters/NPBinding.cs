// Stand-in for VoxelBusters Native Plugins: the entry point to the native features the game uses
// (only the "rate my app" prompt of the utility feature). There is no store to open here:
// asking for a review keeps the prompt's texts where the start shows them, and changes nothing.
using VoxelBusters.NativePlugins;

public static class NPBinding
{
    private static readonly NativeUtility utility = new NativeUtility();

    public static NativeUtility Utility
    {
        get { return utility; }
    }
}

namespace VoxelBusters.NativePlugins
{
    public class NativeUtility
    {
        private readonly RateMyApp rateMyApp = new RateMyApp();

        public RateMyApp RateMyApp
        {
            get { return rateMyApp; }
        }
    }

    public class RateMyApp
    {
        /// <summary>The texts of the prompt (the game passes them through its localization).</summary>
        public RateMyAppSettings m_rateMyAppSettings = new RateMyAppSettings();

        /// <summary>The texts of the prompt asked for last (title, message, then its three buttons); null before.</summary>
        public string[] Prompt;

        /// <summary>Would show the review prompt with these texts; here they are kept in Prompt.</summary>
        public void AskForReviewNow(string rateItButtonText, string remindMeLaterButtonText, string dontAskButtonText, string title, string message)
        {
            Prompt = new[] { title, message, rateItButtonText, remindMeLaterButtonText, dontAskButtonText };
        }
    }

    public class RateMyAppSettings
    {
        public string Title = "Rate this app";
        public string Message = "If you enjoy this app, please take a moment to rate it.";
        public string RateItButtonText = "Rate it";
        public string RemindMeLaterButtonText = "Remind me later";
        public string DontAskButtonText = "No, thanks";
    }
}
