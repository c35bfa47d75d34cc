/*
 * Orders characters by ascending ZWeight; equal weights compare as zero.
 */
namespace Assets.Scripts
{
	public class ZWeightComparer : System.Collections.Generic.IComparer<GameCharacter>
	{
		public int Compare(GameCharacter x, GameCharacter y)
		{
			if (x.ZWeight > y.ZWeight)
				return 1;
			if (x.ZWeight < y.ZWeight)
				return -1;
			return 0;
		}
	}
}
