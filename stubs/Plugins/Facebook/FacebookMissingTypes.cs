// Stand-in for the Facebook SDK for Unity (Facebook.Unity): only the types that src/CSharp/Facebook/FacebookTypes.cs
// names and does not declare itself. Nothing calls their members; plain.
namespace Facebook.Unity
{
    public class AccessToken { }

    public interface IFacebookCallbackHandler { }
}
