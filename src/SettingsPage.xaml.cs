/*
 * Edits the app's connection settings and this device's panel, judge and pass selection, then
 * saves them and reconnects to the competition database. Panel, judge and pass choices are kept in
 * temporary fields and only copied into the shared Settings object when Save is pressed, while
 * text-size clicks change settings.TextScale at once. Save writes the settings, starts
 * ReconnectComp without awaiting it, and pops the page. An UpdateSettingsMessage from elsewhere
 * redraws the page on the main thread unless settings are busy updating.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;

namespace G_Judge;

public partial class SettingsPage : ContentPage
{

	/// <summary>
	/// Pending selections shown by the highlighted buttons. They are copied into settings only by
	/// SaveSettings_Clicked, and overwritten from settings by ShowSettings. TempPass 0 means the RA
	/// (rear) button.
	/// </summary>
	private int TempPanel;
	private int TempJudge;
	private int TempPass;

	/// <summary>
	/// Both are read from the running App when the page is constructed. The 'as' cast yields null
	/// if Application.Current is not an App, and dereferencing it would then throw.
	/// </summary>
	private readonly Settings settings = (Application.Current as App).settings;
	private readonly Data data = (Application.Current as App).data;

	public SettingsPage()
    {
		// Must run before the event wiring below, because it creates the named controls.
		InitializeComponent();

		// bind events to controls
		
		// Saving and restoring data
		btnSaveSettings.Clicked                 += SaveSettings_Clicked;
		btnResetSettings.Clicked                += ResetSettings_Clicked;

		// Font selection
		bDecSize.Clicked                        += DecSize_Clicked;
		bIncSize.Clicked                        += IncSize_Clicked;

		// Select Panel
		P1.Clicked                              += P1_Clicked;
		P2.Clicked                              += P2_Clicked;
		P3.Clicked                              += P3_Clicked;
		P4.Clicked                              += P4_Clicked;
		P5.Clicked                              += P5_Clicked;
		P6.Clicked                              += P6_Clicked;
		P7.Clicked                              += P7_Clicked;
		P8.Clicked                              += P8_Clicked;

		// Select Judge
		J1.Clicked                              += J1_Clicked;
		J2.Clicked                              += J2_Clicked;
		J3.Clicked                              += J3_Clicked;
		J4.Clicked                              += J4_Clicked;
		J5.Clicked                              += J5_Clicked;
		J6.Clicked                              += J6_Clicked;

		// Select Pass
		R1.Clicked                              += R1_Clicked;
		R2.Clicked                              += R2_Clicked;
		R3.Clicked                              += R3_Clicked;
		R4.Clicked                              += R4_Clicked;
		RA.Clicked                              += RA_Clicked;  // processing Rear

		// ShowSettings also calls ScaleText, so text is scaled once here and again when the
		// settings are shown.
		ScaleText(settings.TextScale);
		SetColours();
		ShowSettings();

		// The messenger holds this page weakly, so the registration alone does not keep the page
		// alive. The handler can run on the sender's thread, which is why AwaitShowSettings
		// marshals to the main thread.
		WeakReferenceMessenger.Default.Register<UpdateSettingsMessage>(this, async (recipient, message) =>
		{
			await AwaitShowSettings();
		});
	} // SettingsPage


	/// <summary>
	/// P1..P8 map directly to panel numbers 1..8.
	/// </summary>
	void P1_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(1);
	} // P1_Clicked

	void P2_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(2);
	} // P2_Clicked

	void P3_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(3);
	} // P3_Clicked

	void P4_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(4);
	} // P4_Clicked

	void P5_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(5);
	} // P5_Clicked

	void P6_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(6);
	} // P6_Clicked

	void P7_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(7);
	} // P7_Clicked

	void P8_Clicked(Object Sender, EventArgs e)
	{
		Panel_Clicked(8);
	} // P8_Clicked


	/// <summary>
	/// J1..J6 map to judge numbers 1..6.
	/// </summary>
	void J1_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(1);
	} // J1_Clicked

	void J2_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(2);
	} // J2_Clicked

	void J3_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(3);
	} // J3_Clicked

	void J4_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(4);
	} // J4_Clicked

	void J5_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(5);
	} // J5_Clicked

	void J6_Clicked(Object Sender, EventArgs e)
	{
		Judge_Clicked(6);
	} // J6_Clicked


	/// <summary>
	/// The rear button is stored as pass 0, apart from R1..R4, which are 1..4.
	/// </summary>
	void RA_Clicked(Object Sender, EventArgs e)
	{
		Pass_Clicked(0);
	} // RA_Clicked


	void R1_Clicked(Object Sender, EventArgs e)
	{
		Pass_Clicked(1);
	} // R1_Clicked

	void R2_Clicked(Object Sender, EventArgs e)
	{
		Pass_Clicked(2);
	} // R2_Clicked

	void R3_Clicked(Object Sender, EventArgs e)
	{
		Pass_Clicked(3);
	} // R3_Clicked

	void R4_Clicked(Object Sender, EventArgs e)
	{
		Pass_Clicked(4);
	} // R4_Clicked

	/// <summary>
	/// Only the temporary value and the highlight change here; nothing is saved until Save is
	/// pressed.
	/// </summary>
	void Panel_Clicked(int Value)
	{
		TempPanel = Value;
		HighlightPanel();
	} // Panel_Clicked


	void Judge_Clicked(int Value)
	{
		TempJudge = Value;
		HighlightJudge();
	} // Judge_Clicked

	void Pass_Clicked(int Value)
	{
		TempPass = Value;
		HighlightPass();
	} // Pass_Clicked

	void DecSize_Clicked(Object Sender, EventArgs e)
	{
		// Steps down by 5 only while above 25, so 30 becomes 25 and further clicks leave it at 25.
		// The new scale is applied immediately but stored only through SaveSettings.
		if (settings.TextScale > 25)
		{
			settings.TextScale -= 5;
		} // if

		fFontScale.Text = settings.TextScale.ToString() + "%";

		ScaleText(settings.TextScale);
	} // DecSize_Clicked

	void IncSize_Clicked(Object Sender, EventArgs e)
	{
		// Mirror of the decrease: 195 becomes 200, and clicks at 200 or above change nothing.
		if (settings.TextScale < 200)
		{
			settings.TextScale += 5;
		} // if

		fFontScale.Text = settings.TextScale.ToString() + "%";

		ScaleText(settings.TextScale);
	} // IncSize_Clicked

	void SetColours()
	{
		// Save and Reset take the button brush, while the size buttons blend with the main
		// background colour.
		Brush b = settings.ButtonBGColor;

		btnSaveSettings.Background = b;
		btnResetSettings.Background = b;

		bIncSize.BackgroundColor = settings.MainBGColor;
		bDecSize.BackgroundColor = settings.MainBGColor;
	} // SetColours

	// ==============================================================================================================

	public void ShowSettings()
	{
		// Reloads every control from settings, which discards any unsaved panel, judge or pass
		// clicks.
		eDBServer.Text = settings.DBServer;
		eDBName.Text = settings.DBName;
		eDBUser.Text = settings.DBUser;
		eIPAddr.Text = settings.MyIPAddr;

		fFontScale.Text = settings.TextScale.ToString() + "%";

		TempPass = settings.PassNumber;
		TempPanel = settings.Panel;
		TempJudge = settings.JudgeNumber;

		ScaleText(settings.TextScale);

		HighlightPass();
		HighlightPanel();
		HighlightJudge();
	} // ShowSettings

	public async Task AwaitShowSettings()
	{
		// Lets an in-progress update suppress the redraw requested by UpdateSettingsMessage.
		if (settings.BusyUpdating) // status may have changed while waiting
		{
			Console.WriteLine("=======================>AwaitShowSettings skipped!");
			return;
		} // if

		// ShowSettings touches controls, so it is run through MainThread even when the message
		// arrived on a background thread.
		Console.WriteLine("=======================>AwaitShowSettings");

		// - make sure its done on the main thread.
		await MainThread.InvokeOnMainThreadAsync(ShowSettings);
	} // AwaitShowSettings


	/// <summary>
	/// async void, so SaveSettings_Clicked does not wait for it and the page is popped while
	/// reconnection continues. With no server or database name, it resets the competition and
	/// broadcasts "Settings Changed" without contacting any server.
	/// </summary>
	public async void ReconnectComp(bool AlertErrors)
	{
		Utils.ShowToast("The new settings have been saved");

		if (settings.DBServer == "" || settings.DBName == "")  // no computer settings
		{ // no db configured
			data.ResetCompetition();

            WeakReferenceMessenger.Default.Send(new SendItemMessage("Settings Changed"));
			return;
		}


		// One token covers all three database calls, so together they share a six-second budget
		// rather than six seconds each.
		using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(6)))
		{
			if (await data.GetCompInfoAsync(cts.Token) == false)
			{ // Trouble getting competition settings
				// When alerts are on, the friendly error is the title and the SQL error is the
				// body, or the info message if the SQL error is empty. Either way the competition
				// is reset and "Settings Changed" is sent.
				if (AlertErrors)
				{
					await MainThread.InvokeOnMainThreadAsync(async () =>
					{
						await Application.Current.MainPage.DisplayAlert(data.LastFriendlyError, string.IsNullOrEmpty(data.LastSQLError) ? data.LastInfoMessage : data.LastSQLError, "OK");
					});
				} // if
				data.ResetCompetition();
				WeakReferenceMessenger.Default.Send(new SendItemMessage("Settings Changed"));
				return;
			}
            // Reached only after the competition info loaded. It registers this device's IP
            // address and then fetches the competition settings.
            await data.SetPanelJoinedAsync(settings.MyIPAddr, cts.Token);

            await data.GetCompSettingsAsync(cts.Token);
            Utils.ShowToast("Reconnected to competition database");
        } // using

    } // ReconnectComp


	// Event handler for button named Save
	public void SaveSettings_Clicked(Object Sender, EventArgs e)
	{
		// Entry text and pending selections are copied into settings before saving, so
		// ReconnectComp sees the new values.
		settings.DBServer = eDBServer.Text;
		settings.DBName = eDBName.Text;
		settings.DBUser = eDBUser.Text;
		settings.MyIPAddr = eIPAddr.Text;

		settings.Panel = TempPanel;
		settings.JudgeNumber = TempJudge;
		settings.PassNumber = TempPass;

		settings.SaveSettings();

		// false suppresses error alerts for this reconnect.
		ReconnectComp(false);

		Application.Current.MainPage.Navigation.PopAsync();
	} // SaveSettings_Clicked


	public void ResetSettings_Clicked(Object Sender, EventArgs e) 
	{
		// Reloads the stored values and redraws, which drops edits made since the last save.
		settings.LoadSettings();
		ShowSettings();
	} // ResetSettings_Clicked



	/// <summary>
	/// Each group of controls gets its own base size passed to ActualTextScale: 32 for Save and
	/// Reset, 42 for the selection and size buttons, 24 for entries and titles, and 20 for the
	/// other labels.
	/// </summary>
	private void ScaleText(int Scale)
	{
		// other buttons
		double ButtonFontSize = settings.ActualTextScale(32, Scale);
		btnSaveSettings.FontSize = ButtonFontSize;
		btnResetSettings.FontSize = ButtonFontSize;

		// select panel, judge, rear
		ButtonFontSize = settings.ActualTextScale(42, Scale);

		P1.FontSize = ButtonFontSize;
		P2.FontSize = ButtonFontSize;
		P3.FontSize = ButtonFontSize;
		P4.FontSize = ButtonFontSize;
		P5.FontSize = ButtonFontSize;
		P6.FontSize = ButtonFontSize;
		P7.FontSize = ButtonFontSize;
		P8.FontSize = ButtonFontSize;

		J1.FontSize = ButtonFontSize;
		J2.FontSize = ButtonFontSize;
		J3.FontSize = ButtonFontSize;
		J4.FontSize = ButtonFontSize;
		J5.FontSize = ButtonFontSize;
		J6.FontSize = ButtonFontSize;

		RA.FontSize = ButtonFontSize;
		R1.FontSize = ButtonFontSize;
		R2.FontSize = ButtonFontSize;
		R3.FontSize = ButtonFontSize;
		R4.FontSize = ButtonFontSize;

		// font size
		bIncSize.FontSize = ButtonFontSize;
		bDecSize.FontSize = ButtonFontSize;

		// entry boxes
		double EntryFontSize = settings.ActualTextScale(24, Scale);

		eDBServer.FontSize = EntryFontSize;
		eDBName.FontSize = EntryFontSize;
		eDBUser.FontSize = EntryFontSize;
		eIPAddr.FontSize = EntryFontSize;

		// titles
		double LabelFontSize = settings.ActualTextScale(24, Scale);
		lPanel.FontSize = LabelFontSize;
		lJudge.FontSize = LabelFontSize;
		lPass.FontSize = LabelFontSize;

		// Labels
		LabelFontSize = settings.ActualTextScale(20, Scale);
		fFontScale.FontSize = LabelFontSize;
		lFontScale.FontSize = LabelFontSize;

		lDBServer.FontSize = LabelFontSize;
		lDBName.FontSize = LabelFontSize;
		lDBUser.FontSize = LabelFontSize;
		lIPAddr.FontSize = LabelFontSize;
	} // ScaleText


	// ==============================================================================================================
	// show which panel is selected

	private void HighlightPanel()
	{

		// Only the button whose number equals TempPanel gets the foreground colour. A value
		// outside 1..8 leaves all eight in the background colour.
		P1.Background = (1 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P2.Background = (2 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P3.Background = (3 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P4.Background = (4 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P5.Background = (5 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P6.Background = (6 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P7.Background = (7 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
		P8.Background = (8 == TempPanel) ? settings.ScoreFGColor : settings.ScoreBGColor;
	} // HighlightPanel

	private void HighlightJudge()
	{
		J1.Background = (1 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
		J2.Background = (2 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
		J3.Background = (3 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
		J4.Background = (4 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
		J5.Background = (5 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
		J6.Background = (6 == TempJudge) ? settings.ScoreFGColor : settings.ScoreBGColor;
	} // HighlightJudge

	private void HighlightPass()
	{
		// Pass 0 highlights RA, and 1..4 highlight R1..R4.
		RA.Background = (TempPass == 0) ? settings.ScoreFGColor : settings.ScoreBGColor;
		R1.Background = (1 == TempPass) ? settings.ScoreFGColor : settings.ScoreBGColor;
		R2.Background = (2 == TempPass) ? settings.ScoreFGColor : settings.ScoreBGColor;
		R3.Background = (3 == TempPass) ? settings.ScoreFGColor : settings.ScoreBGColor;
		R4.Background = (4 == TempPass) ? settings.ScoreFGColor : settings.ScoreBGColor;
	} // HighlightPass


} // SettingsPage
