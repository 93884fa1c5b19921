// Stand-in for the AdTrial ad plug-in (Adtrial.AdTrial): its ads are never available.
namespace Adtrial
{
    public class AdTrial
    {
        static AdTrial instance;
        public static AdTrial Instance => instance ?? (instance = new AdTrial());

        public bool Available => false;
        public bool CheckAd() => false;
    }
}
