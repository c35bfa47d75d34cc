/*
 * Shows two tap boxes side by side, English and Japanese, under a centered prompt. Tapping one
 * sets and applies that language, marks the choice as made and finishes the page. The base page
 * gets no continue button and no input controls, and its on-show action turns on tap for OK.
 */
using System.Collections.Generic;
using Assets.Scripts.Audio;
using Assets.Scripts.Config;
using Assets.Scripts.Text;

namespace Assets.Scripts.UI.Controls.TitleScreen
{
	public class LanguageSelectionTouchControlPage : TouchControlInstructionsPage
	{
		public LanguageSelectionTouchControlPage()
		: base("SelectLanguagePrompt", false, null, () => CustomSettings.EnableTouchForOk = true, true)
		{
			var y = 70;
			const int z = 32701;
			
			_tapControls = new List<TapControl>();
			
			_tapControls.AddRange(new []
			{
				new TapControl(16, y, z, 128, 120, "English", Language.English, () =>
				{
					CustomSettings.Language = Language.English;
					Text.Localization.SetLanguage(CustomSettings.Language);
					CustomSettings.HasSelectedLanguage = true;
					IsDone = true;
				}),
				new TapControl(176, y, z, 128, 120, "Japanese", Language.Japanese, () =>
				{
					CustomSettings.Language = Language.Japanese;
					Text.Localization.SetLanguage(CustomSettings.Language);
					CustomSettings.HasSelectedLanguage = true;
					IsDone = true;
				})
			});
		}
		
		public override void Update()
		{
			foreach (var tapControl in _tapControls)
			{
				tapControl.Update();
				// Polling stops at the first box that finishes the page, so English wins if both
				// boxes are hit in one frame.
				if (IsDone)
				{
					break;
				}
			}
		}
		
		public override void Dispose()
		{
			base.Dispose();
			_tapControls.ForEach(x => x.Dispose());
		}
		
		private List<TapControl> _tapControls;
	}
}
