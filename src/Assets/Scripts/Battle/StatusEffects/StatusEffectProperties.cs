/*
 * Holds a status effect's name, description and icon texture name.
 */
namespace Assets.Scripts.Battle.StatusEffects
{
    public class StatusEffectProperties 
    {
        public string Name;
        public string Description;
        public string IconTextureName;
    }
}
