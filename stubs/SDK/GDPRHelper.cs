// Stand-in for the SDK's GDPR helper: GDPR does not apply here.
public class GDPRHelper
{
    public static GDPRHelper instance { get; } = new GDPRHelper();
    public bool IsGdprApplicable() => false;
}
