// Stand-in for the Chartboost ads SDK: there is no ad service here, so it only logs what it is asked.
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static void cacheInterstitial(CBLocation location) { Debug.Log("Chartboost: cacheInterstitial " + location); }
        public static void showInterstitial(CBLocation location) { Debug.Log("Chartboost: showInterstitial " + location); }
    }
}
