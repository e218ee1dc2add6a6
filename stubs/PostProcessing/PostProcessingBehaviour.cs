// Stand-in for the post-processing stack's UnityEngine.PostProcessing.PostProcessingBehaviour: the camera component holding the profile in use; nothing is drawn.
namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}
}
