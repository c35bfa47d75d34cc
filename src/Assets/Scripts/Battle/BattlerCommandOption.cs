/*
 * Menu entry for a battler's command: an id, a command type and a label, with the label used as
 * its string form.
 */
namespace Assets.Scripts.Battle
{
    public class BattlerCommandOption
    {
        public int Id { get; set; }

        public BattleCommandType CommandType { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
