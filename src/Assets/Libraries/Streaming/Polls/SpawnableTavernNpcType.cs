/*
 * Names the kinds of tavern NPC a stream poll can spawn, including None.
 */
namespace Assets.Libraries.Streaming.Polls
{
    public enum SpawnableTavernNpcType
    {
        None,
        Generic,
        CraftingMerchant,
        QuizMaster,
        ArtifactMerchant
    }
}
