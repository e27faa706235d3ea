// Stand-in for the ad service: an interstitial ad is only announced as a printed line.
public static class C_ManagerDradetec
{
    public static void f_InterShow()
    {
        System.Console.WriteLine("ad: interstitial shown");
    }
}
