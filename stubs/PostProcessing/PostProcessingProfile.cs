// Stand-in for the post-processing stack's UnityEngine.PostProcessing.PostProcessingProfile: an asset of effect settings; none ships, and nothing is drawn.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingProfile : ScriptableObject
	{
	}
}
