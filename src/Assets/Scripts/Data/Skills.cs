/*
 * Skill container that passes the name "skills" to the shared DataContainer base.
 */
using Assets.Scripts.Data.Classes;
using System;

namespace Assets.Scripts.Data
{
    [Serializable]
    public class SkillsContainer : DataContainer<SkillsContainer, Skill>
    {
        public SkillsContainer()
            : base("skills")
        {
        }
    }
}
