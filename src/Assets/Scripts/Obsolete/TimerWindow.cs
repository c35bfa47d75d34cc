/*
 * Holds an actor's face id and face name as a settable pair.
 */
namespace Assets.Scripts
{
    public class SaveActorInfo
    {
        public int ActorFaceId { get; set; }
        public string ActorFaceName { get; set; }
    }
}
