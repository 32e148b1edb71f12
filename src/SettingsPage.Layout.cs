/*
 * Builds the settings page's view tree in code: a grid of 12 rows and 15 columns holding rows of
 * selector buttons for panel, judge and pass numbers, four text entries, a font-scale control, and
 * save and reset buttons. InitializeComponent creates the grid. Each static factory returns a view
 * with its row, column and span already set, and the local AddNamed registers it in the page's
 * name scope, sets its StyleId if unset, adds it to the grid and hands it back for the field. The
 * grid becomes Content only after every child is added.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace G_Judge;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsPage : ContentPage
{
	// The named views, declared as generated XAML code would declare them.
	private Label lPanel, lJudge, lPass, lDBServer, lDBName, lIPAddr, lDBUser, lFontScale, fFontScale;
	private Button P1, P2, P3, P4, P5, P6, P7, P8, J1, J2, J3, J4, J5, J6, R1, R2, R3, R4, RA;
	private Button bDecSize, bIncSize, btnSaveSettings, btnResetSettings;
	private Entry eDBServer, eDBName, eIPAddr, eDBUser;

	/// <summary>
	/// Reuses any name scope already attached to the page, so views registered here share it.
	/// </summary>
	private void InitializeComponent()
	{
		var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);

		Title = "Configuration settings";
		this.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Color.FromArgb("#FF000028"));

		var rootGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(new GridLength(10)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(0.5, GridUnitType.Star)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(0.5, GridUnitType.Star)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(0.5, GridUnitType.Star)),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto),
				new RowDefinition(new GridLength(10)),
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(new GridLength(20)),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(20)),
			},
		};

		T AddNamed<T>(string name, T view) where T : View
		{
			nameScope.RegisterName(name, view);
			if (view.StyleId == null)
				view.StyleId = name;
			rootGrid.Children.Add(view);
			return view;
		}

		lPanel = AddNamed("lPanel", CreateHeadingLabel(1, "Panel number: "));
		P1 = AddNamed("P1", CreateNumberButton(1, 4, 1, "1"));
		P2 = AddNamed("P2", CreateNumberButton(1, 5, 1, "2"));
		P3 = AddNamed("P3", CreateNumberButton(1, 6, 1, "3"));
		P4 = AddNamed("P4", CreateNumberButton(1, 7, 1, "4"));
		P5 = AddNamed("P5", CreateNumberButton(1, 8, 1, "5"));
		P6 = AddNamed("P6", CreateNumberButton(1, 9, 1, "6"));
		P7 = AddNamed("P7", CreateNumberButton(1, 10, 1, "7"));
		P8 = AddNamed("P8", CreateNumberButton(1, 11, 1, "8"));

		lJudge = AddNamed("lJudge", CreateHeadingLabel(3, "Judge number: "));
		J1 = AddNamed("J1", CreateNumberButton(3, 4, 1, "1"));
		J2 = AddNamed("J2", CreateNumberButton(3, 5, 1, "2"));
		J3 = AddNamed("J3", CreateNumberButton(3, 6, 1, "3"));
		J4 = AddNamed("J4", CreateNumberButton(3, 7, 1, "4"));
		J5 = AddNamed("J5", CreateNumberButton(3, 8, 1, "5"));
		J6 = AddNamed("J6", CreateNumberButton(3, 9, 1, "6"));

		lPass = AddNamed("lPass", CreateHeadingLabel(5, "Pass number: "));
		R1 = AddNamed("R1", CreateNumberButton(5, 6, 1, "1"));
		R2 = AddNamed("R2", CreateNumberButton(5, 7, 1, "2"));
		R3 = AddNamed("R3", CreateNumberButton(5, 8, 1, "3"));
		R4 = AddNamed("R4", CreateNumberButton(5, 9, 1, "4"));
		RA = AddNamed("RA", CreateNumberButton(5, 4, 2, "All"));

		lDBServer = AddNamed("lDBServer", CreateFieldLabel(7, 0, 2, "Server:"));
		eDBServer = AddNamed("eDBServer", CreateSettingEntry(7, 2, 3, true));
		lDBName = AddNamed("lDBName", CreateFieldLabel(7, 5, 2, "Database:"));
		eDBName = AddNamed("eDBName", CreateSettingEntry(7, 7, 7, false));
		lIPAddr = AddNamed("lIPAddr", CreateFieldLabel(8, 0, 2, "Local:"));
		eIPAddr = AddNamed("eIPAddr", CreateSettingEntry(8, 2, 3, true));
		lDBUser = AddNamed("lDBUser", CreateFieldLabel(8, 5, 2, "User:"));
		eDBUser = AddNamed("eDBUser", CreateSettingEntry(8, 7, 3, false));
		lFontScale = AddNamed("lFontScale", CreateFieldLabel(8, 10, 1, "Text:"));

		rootGrid.Children.Add(CreateIconBackground(8, 11));
		bDecSize = AddNamed("bDecSize", CreateIconButton(8, 11, "\uF358"));
		rootGrid.Children.Add(CreateIconBackground(8, 12));
		bIncSize = AddNamed("bIncSize", CreateIconButton(8, 12, "\uF35B"));

		var fontScaleValue = new Label
		{
			FontSize = 24,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.End,
			Text = "-",
			Padding = new Thickness(0, 0, 6, 12),
		};
		PlaceInGrid(fontScaleValue, 8, 13, 2);
		fontScaleValue.SetAppThemeColor(Label.TextColorProperty, Colors.MediumBlue, Colors.LightBlue);
		fFontScale = AddNamed("fFontScale", fontScaleValue);

		btnSaveSettings = AddNamed("btnSaveSettings", CreateActionButton(10, 4, "Save"));
		btnResetSettings = AddNamed("btnResetSettings", CreateActionButton(10, 9, "Reset"));

		Content = rootGrid;
	}

	/// <summary>
	/// Rows and columns are zero-based, and column 0 is the fixed 20-unit margin, so column 1 is
	/// the first star column.
	/// </summary>
	private static void PlaceInGrid(View view, int row, int column, int columnSpan)
	{
		Grid.SetRow(view, row);
		Grid.SetColumn(view, column);
		Grid.SetColumnSpan(view, columnSpan);
	}

	private static Label CreateHeadingLabel(int row, string text)
	{
		var label = new Label
		{
			FontSize = 28,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.Center,
			Text = text,
		};
		// The heading spans columns 1 to 3, which is why every selector button row starts at
		// column 4.
		PlaceInGrid(label, row, 1, 3);
		return label;
	}

	private static Label CreateFieldLabel(int row, int column, int columnSpan, string text)
	{
		var label = new Label
		{
			FontSize = 24,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.End,
			Text = text,
			Padding = new Thickness(0, 0, 6, 12),
		};
		PlaceInGrid(label, row, column, columnSpan);
		return label;
	}

	private static Button CreateNumberButton(int row, int column, int columnSpan, string text)
	{
		var button = new Button
		{
			Text = text,
			FontSize = 48,
			CornerRadius = 50,
			IsVisible = true,
			Margin = new Thickness(6, 0),
			Padding = new Thickness(0),
		};
		PlaceInGrid(button, row, column, columnSpan);
		button.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.MidnightBlue);
		return button;
	}

	private static Entry CreateSettingEntry(int row, int column, int columnSpan, bool telephoneKeyboard)
	{
		var entry = new Entry
		{
			FontSize = 24,
			HorizontalOptions = LayoutOptions.FillAndExpand,
			VerticalOptions = LayoutOptions.End,
			Text = "-",
			ReturnType = ReturnType.Done,
		};
		PlaceInGrid(entry, row, column, columnSpan);
		entry.SetAppThemeColor(Entry.TextColorProperty, Colors.MediumBlue, Colors.DodgerBlue);
		// True is passed for the server and local entries, so only those two get the telephone
		// keyboard.
		if (telephoneKeyboard)
			entry.Keyboard = Keyboard.Telephone;
		return entry;
	}

	private static BoxView CreateIconBackground(int row, int column)
	{
		// The box is added to the grid before the icon button in the same cell, and ZIndex 0 keeps
		// it behind that button.
		var box = new BoxView { ZIndex = 0 };
		PlaceInGrid(box, row, column, 1);
		box.SetAppThemeColor(BoxView.ColorProperty, Colors.White, Color.FromArgb("#FF000040"));
		return box;
	}

	private static Button CreateIconButton(int row, int column, string glyph)
	{
		var button = new Button
		{
			FontSize = 48,
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.End,
			Text = glyph,
			Padding = new Thickness(0, 0, 0, 0),
			Margin = new Thickness(2),
			FontFamily = "FontAwesomeSolid",
		};
		PlaceInGrid(button, row, column, 1);
		button.SetAppThemeColor(Button.TextColorProperty, Colors.MediumBlue, Colors.MidnightBlue);
		return button;
	}

	private static Button CreateActionButton(int row, int column, string text)
	{
		var button = new Button
		{
			Text = text,
			FontSize = 24,
			CornerRadius = 40,
			Padding = new Thickness(0),
			BackgroundColor = Colors.Silver,
		};
		// A span of 3 puts Save over columns 4 to 6 and Reset over columns 9 to 11.
		PlaceInGrid(button, row, column, 3);

		var commonStates = new VisualStateGroup { Name = "CommonStates" };
		var normal = new VisualState { Name = "Normal" };
		normal.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 1.0 });
		commonStates.States.Add(normal);
		var pressed = new VisualState { Name = "Pressed" };
		// Pressed shrinks the button to 0.9 of its size, and Normal restores 1.0 on release.
		pressed.Setters.Add(new Setter { Property = VisualElement.ScaleProperty, Value = 0.9 });
		commonStates.States.Add(pressed);
		VisualStateManager.SetVisualStateGroups(button, new VisualStateGroupList { commonStates });

		return button;
	}
}
