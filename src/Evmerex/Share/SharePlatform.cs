namespace Evmerex.Share
{
    public enum SharePlatform
    {
        All,
        Facebook,
        Twitter
    }
}
