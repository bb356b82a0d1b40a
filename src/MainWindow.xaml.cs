/*
 * Runs the main tool window for an external board application. The constructor refuses to continue
 * if the client is disabled or another process already holds the named mutex. Otherwise it
 * restarts the board through BusinessLogic and loads institute data. The user, lesson and save
 * buttons form a chain: login enables lesson selection, choosing a lesson enables saving, and
 * saving uploads the board's last page for that lesson. Each step turns the next on or off by
 * attaching or detaching Click handlers and switching between the two colour constants. The shared
 * state is LorbevanLogic.UserToken, CurrentUser and CurrentLesson. During asynchronous work the
 * window-drag handler is detached from MainGrid and a loading popup is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using RenraVia.LorbevanDependencies;
using RenraVia.Logic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Diagnostics;

namespace RenraVia
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Height used for the lesson popup once it needs a horizontal scroll bar; 15 more than
        /// BasePopupHeight to leave room for the bar.
        /// </summary>
        public static readonly int BasePopupHeightWithScroll = 95;
        public static readonly int BasePopupHeight = 80;
        /// <summary>
        /// Lesson button count at which the lesson popup switches to the taller height and a
        /// visible horizontal scroll bar.
        /// </summary>
        public static readonly int LengthToScroll = 8;
        /// <summary>
        /// Hex colours passed to SetBackGround. InactiveColor is paired with detaching a button's
        /// Click handler and ActiveColor with attaching it, so the colour shows whether the button
        /// responds.
        /// </summary>
        public static readonly string InactiveColor = "#889da5";
        public static readonly string ActiveColor = "#375764";

        public MainWindow()
        {
            // If the client is disabled, the constructor returns before InitializeComponent, so
            // the window gets no XAML content at all.
            VersionHelper.CheckForUpdate();
            if (!VersionHelper.IsClientEnabled)
            {
                return;
            }
            Boolean firstProcessInstance;
            // Named mutex created with initial ownership; firstProcessInstance is false when
            // another process already created a mutex with this name. It is kept in a static field
            // on BusinessLogic.
            BusinessLogic.mutex = new Mutex(true, "renravia", out firstProcessInstance);
            if (firstProcessInstance)
            {
                // EndOpenBoard runs before StartOpenBoard, so the start always follows a stop
                // request.
                BusinessLogic.EndOpenBoard();
                BusinessLogic.StartOpenBoard();
                LorbevanLogic.LoadInstitutesInfo();
                InitializeComponent();
                // Without an internet connection, the user button is rewired from UserBase_Click
                // to Reconnect_Click and shows a connect image. Reconnect_Click reverses this once
                // a connection is confirmed.
                if (!VersionHelper.IsInternetConnection)
                {
                    UserBaseButton.Click -= UserBase_Click;
                    UserBaseButton.Click += Reconnect_Click;
                    UserBaseButton.Content = new Image {
                        Source = new BitmapImage(new Uri("/images/user_connect.png", UriKind.Relative)),
                        Style = FindResource("UserConnectImageTemplate") as Style
                    };
                }
            }
            else
            {
                // A second instance reports the error and shuts down without ever calling
                // InitializeComponent.
                MessageBox.Show(Application.Current.MainWindow, Constant.MarFutEgyPeldany, "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Rebuilds the user popup on every click with a single column holding only the logout
        /// button. The popup opens only when a token already exists; otherwise Login runs, and a
        /// successful login fills in the user's name.
        /// </summary>
        private async void UserBase_Click(object sender, RoutedEventArgs e)
        {
            UserBasePopup.IsOpen = false;
            UIElement element = sender as UIElement;
            UserBasePopup.PlacementTarget = element;
            UserBasePopup.Placement = PlacementMode.Right;
            UserBasePopup.AllowsTransparency = true;
            UserButtonGrid.Children.Clear();
            UserButtonGrid.ColumnDefinitions.Clear();
            Button logoutUserButton = CreateLogoutUserButton();
            ColumnDefinition columnDefinition = new ColumnDefinition { Style = FindResource("ColumnDefinitionStyle") as Style };
            UserButtonGrid.ColumnDefinitions.Add(columnDefinition);
            Grid.SetRow(logoutUserButton, 0);
            Grid.SetColumn(logoutUserButton, 0);
            UserButtonGrid.Children.Add(logoutUserButton);
            UserBasePopup.Height = BasePopupHeight;
            UserListScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            // The grid width follows the column width supplied by ColumnDefinitionStyle, so the
            // popup is sized by that style.
            UserButtonGrid.Width = columnDefinition.Width.Value;
            if (LorbevanLogic.UserToken != null)
            {
                UserBasePopup.IsOpen = true;
            }
            else
            {
                Login();
            }
        }

        /// <summary>
        /// Reloads lessons and shows a loading popup. It discards any previous lesson choice and
        /// disables saving, then fetches a token before building one button per lesson in a single
        /// row. The drag handler and the button image are restored at the end on both the success
        /// and the failure path.
        /// </summary>
        private async void LessonBase_Click(object sender, RoutedEventArgs e)
        {
            LorbevanLogic.LoadLessonInfo();
            MainGrid.MouseDown -= OBK_Window_Move;
            LoadingPopup.PlacementTarget = sender as UIElement;
            LoadingPopup.Placement = PlacementMode.Center;
            LoadingPopup.AllowsTransparency = true;
            LoadingPopup.IsOpen = true;
            LessonBasePopup.IsOpen = false;
            UIElement element = sender as UIElement;
            LessonBasePopup.PlacementTarget = element;
            LessonBasePopup.Placement = PlacementMode.Right;
            LessonBasePopup.AllowsTransparency = true;
            LessonBaseButton.Content = null;
            // Clearing the current lesson here means saving stays disabled until
            // SelectLesson_Click picks a lesson again.
            LorbevanLogic.CurrentLesson = null;
            SaveBaseButton.Background = SetBackGround(InactiveColor);
            SaveBaseButton.Click -= SaveBase_Click;
            List<Button> lessonButtonList = new List<Button>();
            var success = await LorbevanLogic.GetAccessToken();
            if (success)
            {
                lessonButtonList = CreateLessonButtonList();
                LessonListGrid.Children.Clear();
                LessonListGrid.ColumnDefinitions.Clear();
                // With no lessons, the placeholder label is moved into the grid and the popup gets
                // a fixed width of 230. Otherwise the width is NaN, which lets WPF size the popup
                // to its content.
                if (lessonButtonList.Count == 0)
                {
                    DontHaveLessonLabel.Visibility = Visibility.Visible;
                    LessonBasePopup.Width = 230;
                    LessonListGrid.Children.Add(DontHaveLessonLabel);
                }
                else
                {
                    DontHaveLessonLabel.Visibility = Visibility.Collapsed;
                    LessonBasePopup.Width = Double.NaN;
                    // Each button gets its own column in row 1; column i holds the button for
                    // lesson i.
                    for (int i = 0; i < lessonButtonList.Count; i++)
                    {
                        LessonListGrid.ColumnDefinitions.Add(new ColumnDefinition());
                        Grid.SetRow(lessonButtonList[i], 1);
                        Grid.SetColumn(lessonButtonList[i], i);
                        LessonListGrid.Children.Add(lessonButtonList[i]);
                    }
                    // For example, 8 lessons give height 95 and a visible scroll bar, while 7
                    // lessons give height 80 and no bar.
                    if (lessonButtonList.Count >= LengthToScroll)
                    {
                        LessonBasePopup.Height = BasePopupHeightWithScroll;
                        LessonListScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    }
                    else
                    {
                        LessonBasePopup.Height = BasePopupHeight;
                        LessonListScroll.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                }
                LessonBasePopup.IsOpen = true;
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Sikertelen bejelentkezés!", "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            LessonBaseButton.Content = LessonBaseImage;
            LoadingPopup.IsOpen = false;
            MainGrid.MouseDown += OBK_Window_Move;
        }


        /// <summary>
        /// Uploads the board's last page for CurrentLesson; CurrentLesson must be non-null, which
        /// holds because this handler is attached only after a lesson is selected. The slow work
        /// runs in a BackgroundWorker, and the completion handler reacts to the count the upload
        /// reports.
        /// </summary>
        private async void SaveBase_Click(object sender, RoutedEventArgs e)
        {
            // Captured by both lambdas: written in DoWork and read in RunWorkerCompleted. It stays
            // null when the remaining count is not positive, when PostFajlFeltoltes returns null,
            // or when DoWork throws, and all of these end in the upload-error popup.
            int? megFeltolthetoFajlokSzama = null;
            MainGrid.MouseDown -= OBK_Window_Move;
            // Disables all three buttons and shows the remaining count before the token request,
            // so nothing can be clicked during the upload.
            SavingAnimation(true);
            var success = await LorbevanLogic.GetAccessToken();
            if (success)
            {
                BackgroundWorker bw = new BackgroundWorker();
                bw.WorkerReportsProgress = true;
                bw.DoWork += (o, args) =>
                {
                    // Remaining uploads for the lesson. The third argument to PostFajlFeltoltes is
                    // the maximum minus this value; with a maximum of 10 and 3 remaining, 7 is
                    // passed.
                    var counter = LorbevanLogic.GetFeltolthetoFajlokSzama(LorbevanLogic.CurrentLesson.Uid);
                    BusinessLogic.OpenBoardInteraction();
                    if (counter > 0)
                    {
                        var base64EncodedPage = BusinessLogic.SaveLastPage(); 
                        megFeltolthetoFajlokSzama = LorbevanLogic.PostFajlFeltoltes(base64EncodedPage, LorbevanLogic.CurrentLesson.Uid, Constant.FeltolthetoFajlokMaxSzama - counter);
                    }
                };
                // Raised after DoWork finishes, even when DoWork threw. SavingAnimation(false)
                // runs first and reattaches every handler; the zero and error popups then detach
                // SaveBase_Click again, so this order leaves saving disabled in those cases.
                bw.RunWorkerCompleted += (o, args) =>
                {
                    SavingAnimation(false);
                    if (megFeltolthetoFajlokSzama != null)
                    {
                        // Only an exact count of 5 triggers the "only this many left" warning. A
                        // count of 0 clears the lesson choice, and any other non-null count shows
                        // nothing.
                        if (megFeltolthetoFajlokSzama == 5)
                        {
                            MarCsakXFajlWarningPopup(megFeltolthetoFajlokSzama.Value);
                        }
                        if (megFeltolthetoFajlokSzama == 0)
                        {
                            NemTolthetoFelTobbFajlWarningPopup();
                        }
                    }
                    else
                    {
                        KepFeltoltesKozbenHibaWarningPopup();
                    }
                    MainGrid.MouseDown += OBK_Window_Move;
                };
                bw.RunWorkerAsync();
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Sikertelen bejelentkezés!", "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
                // On token failure the buttons are restored here, because no worker will run its
                // completion handler.
                SavingAnimation(false);
                MainGrid.MouseDown += OBK_Window_Move;
            }            
        }

        /// <summary>
        /// Awaits the remote login and logs any exception instead of rethrowing it. Success is
        /// judged only by UserToken being non-null afterwards. On success it attaches
        /// LessonBase_Click, so the lesson button only works after login.
        /// </summary>
        public async void Login()
        {
            MainGrid.MouseDown -= OBK_Window_Move;
            LoadingPopup.PlacementTarget = UserBaseButton;
            LoadingPopup.Placement = PlacementMode.Center;
            LoadingPopup.AllowsTransparency = true;
            LoadingPopup.IsOpen = true;
            try
            {
                await LorbevanLogic.LorbevanLogin();
            }
            catch (Exception ex)
            {
                OpenBoardLogger.Error(ex);
            }            
            if (LorbevanLogic.UserToken != null)
            {
                LessonBaseButton.Click += LessonBase_Click;
                UserBaseImage.Height = 40;
                // Assumes the user button's content is a StackPanel whose second child is a Label.
                // An InvalidCastException or index error would follow if the content were, for
                // example, the connect image set by the constructor.
                StackPanel btnContent = (StackPanel)UserBaseButton.Content;
                Label label = (Label)btnContent.Children[1];
                label.Content = LorbevanLogic.CurrentUser.Name;
                LessonBaseButton.Background = SetBackGround(ActiveColor);
                UserBasePopup.IsOpen = false;
                UserBaseText.Visibility = Visibility.Visible;
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Sikertelen bejelentkezés!", "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            LoadingPopup.IsOpen = false;
            MainGrid.MouseDown += OBK_Window_Move;
        }

        /// <summary>
        /// Success is judged by CurrentUser being null after the logout call. The lesson and save
        /// buttons are then greyed and their handlers detached, returning the window to the
        /// logged-out state.
        /// </summary>
        private async void LogOutUser_Click(object sender, RoutedEventArgs e)
        {
            await LorbevanLogic.LorbevanLogout();
            if (LorbevanLogic.CurrentUser == null)
            {
                UserBaseImage.Height = 40;
                UserBaseText.Content = "";
                LessonBaseButton.Background = SetBackGround(InactiveColor);
                LessonBaseButton.Content = LessonBaseImage;
                LessonBaseButton.Click -= LessonBase_Click;
                SaveBaseButton.Background = SetBackGround(InactiveColor);
                SaveBaseButton.Click -= SaveBase_Click;
                UserBasePopup.IsOpen = false;
                UserBaseText.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessageBox.Show(Application.Current.MainWindow, "Sikertelen kijelentkezés!", "Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }


        /// <summary>
        /// Recovers the lesson index from the button name set in CreateLessonButtonList;
        /// "LessonButton_3" splits on '_' to "3", which selects Lessons[3]. This relies on Lessons
        /// keeping the same order as when the buttons were built.
        /// </summary>
        private void SelectLesson_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            LessonBasePopup.IsOpen = false;
            List<OrarendElem> lessonList = LorbevanLogic.Lessons;
            LorbevanLogic.CurrentLesson = lessonList[Convert.ToInt32(btn.Name.Split('_')[1])];
            // A lesson without a period number shows "N"; period 3 shows "3.".
            Label periodNum = new Label //óraszám
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = (LorbevanLogic.CurrentLesson.Oraszam != null ? $"{LorbevanLogic.CurrentLesson.Oraszam}." : $"N"),
                Foreground = Brushes.White,
                FontSize = 22,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Label className = new Label //osztálycsoport
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = $"{LorbevanLogic.CurrentLesson.OsztalyCsoportNev}",
                Foreground = Brushes.White,
                FontSize = 8,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            Label subjectName = new Label //tantárgy
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Content = $"{LorbevanLogic.CurrentLesson.TantargyNev}",
                Foreground = Brushes.White,
                FontSize = 8,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            StackPanel btnContent = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                CanHorizontallyScroll = true,
                Margin = new Thickness(0)
            };
            btnContent.Children.Add(periodNum);
            btnContent.Children.Add(className);
            btnContent.Children.Add(subjectName);
            LessonBaseButton.Content = btnContent;
            SaveBaseButton.Background = SetBackGround(ActiveColor);
            // Saving becomes possible only from here. LessonBase_Click, MegteltLesson_Click and
            // the two warning popups detach this handler again.
            SaveBaseButton.Click += SaveBase_Click;
        }

        /// <summary>
        /// Handles lessons that have no free uploads. It clears any selection, disables saving and
        /// asks a yes/no question. Yes opens a URL in the default handler; No does nothing.
        /// </summary>
        private void MegteltLesson_Click(object sender, RoutedEventArgs e)
        {
            LessonBasePopup.IsOpen = false;
            LessonBaseButton.Content = LessonBaseImage;
            LorbevanLogic.CurrentLesson = null;
            SaveBaseButton.Click -= SaveBase_Click;
            SaveBaseButton.Background = SetBackGround(InactiveColor);
            MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, "Ehhez az órához már elérte a maximálisan feltölthető képek számát, ezért nem választható ki! Ahhoz, hogy újabb képeket tölthessen fel, törölnie kell a már ehhez az órához feltöltött képei közül! Kattintson az IGEN gombra, amennyiben szeretne törölni az eddig feltölött képek közül!", "Figyelmeztetés!", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    {
                        // The URL is the protocol, then the user's institute code, then the host
                        // name, joined with no separators. This needs CurrentUser to be non-null,
                        // which holds while logged in.
                        string targetUrl = LorbevanLogic.Protocoll + LorbevanLogic.CurrentUser.InstituteCode + LorbevanLogic.HostName;
                        Process.Start(targetUrl);
                        break;
                    }
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(Application.Current.MainWindow, "Be akarja zárni az alkalmazást?", "LORBEVAN OpenBoard Kezelő", MessageBoxButton.YesNo, MessageBoxImage.Question);
            switch (result)
            {
                case MessageBoxResult.Yes:
                {
                        // The board is stopped before the application shuts down.
                        BusinessLogic.EndOpenBoard();
                        Application.Current.Shutdown();
                        break;
                    }
                case MessageBoxResult.No:
                {
                        break;
                    }
            }
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Left button only, because DragMove throws unless the left mouse button is pressed. The
        /// other handlers detach this method while a loading popup is open.
        /// </summary>
        private void OBK_Window_Move(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }


        /// <summary>
        /// Builds the only button shown in the user popup, an icon above a label, wired to
        /// LogOutUser_Click.
        /// </summary>
        private Button CreateLogoutUserButton()
        {
            Image userLogout = new Image {
                Source = new BitmapImage(new Uri("/images/x_mark.png", UriKind.Relative)),
                Style = FindResource("UserImageTemplate") as Style
            };
            Button logoutUserButton = CreateButton();
            logoutUserButton.Name = "LogoutUserButton";
            Label logoutUserLabel = new Label {
                Content = "Kijelentkezés",
                Foreground = Brushes.White,
                FontSize = 9
            };
            StackPanel logoutUserStackPanel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
            logoutUserStackPanel.Children.Add(userLogout);
            logoutUserStackPanel.Children.Add(logoutUserLabel);
            logoutUserButton.Content = logoutUserStackPanel;
            logoutUserButton.Click += LogOutUser_Click;
            return logoutUserButton;
        }

        /// <summary>
        /// Returns an empty list when Lessons is null or empty, which makes LessonBase_Click show
        /// the placeholder label. Each lesson's remaining upload count is queried separately. A
        /// positive count makes the button selectable; otherwise it gets the non-selectable style
        /// and MegteltLesson_Click.
        /// </summary>
        private List<Button> CreateLessonButtonList()
        {
            List<Button> lessonsButtonList = new List<Button>();
            if (LorbevanLogic.Lessons != null)
            {
                if (LorbevanLogic.Lessons.Any())
                {
                    List<OrarendElem> lessonList = LorbevanLogic.Lessons;
                    for (int i = 0; i < lessonList.Count; i++)
                    {
                        OrarendElem lesson = lessonList[i];
                        Label periodNum = new Label //óraszám
                        {
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            Content = (lesson.Oraszam != null ? $"{lesson.Oraszam}." : $"N"),
                            Foreground = Brushes.White,
                            FontSize = 22,
                            Margin = new Thickness(0),
                            Padding = new Thickness(0)
                        };
                        Label className = new Label //osztálycsoport
                        {
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            Content = $"{lesson.OsztalyCsoportNev}",
                            Foreground = Brushes.White,
                            FontSize = 8,
                            Margin = new Thickness(0),
                            Padding = new Thickness(0)
                        };
                        Label subjectName = new Label //tantárgy
                        {
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            Content = $"{lesson.TantargyNev}",
                            Foreground = Brushes.White,
                            FontSize = 8,
                            Margin = new Thickness(0),
                            Padding = new Thickness(0)
                        };
                        StackPanel btnContent = new StackPanel
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            CanHorizontallyScroll = true,
                            Margin = new Thickness(0)
                        };
                        Button lessonButton = CreateButton();
                        bool hasFreeUploads = LorbevanLogic.GetFeltolthetoFajlokSzama(lesson.Uid) > 0;
                        if (hasFreeUploads)
                        {
                            lessonButton.Click += SelectLesson_Click;
                        }
                        else
                        {
                            lessonButton.Style = FindResource("ButtonNemKivalaszthatoLessonTemplate") as Style;
                            lessonButton.Click += MegteltLesson_Click;
                        }
                        btnContent.Children.Add(periodNum);
                        btnContent.Children.Add(className);
                        btnContent.Children.Add(subjectName);
                        lessonButton.Content = btnContent;
                        // The index in the name is the only link back to the lesson;
                        // SelectLesson_Click parses it.
                        lessonButton.Name = "LessonButton_" + i.ToString();
                        lessonButton.Padding = new Thickness(0);
                        lessonButton.HorizontalContentAlignment = HorizontalAlignment.Center;
                        lessonsButtonList.Add(lessonButton);
                    }
                }
            }
            return lessonsButtonList;
        }

        /// <summary>
        /// Parses a colour string such as "#375764" with BrushConverter. An invalid string makes
        /// ConvertFromString throw.
        /// </summary>
        private Brush SetBackGround(string hex = "#2CA7CA")
        {
            BrushConverter bc = new BrushConverter();
            return (Brush)bc.ConvertFromString(hex);
        }

        private Button CreateButton()
        {
            Button  button = new Button();
            button.Style = FindResource("ButtonTemplate") as Style;
            return button;
        }

        /// <summary>
        /// Both branches open the loading popup over the save button, but only the false branch
        /// closes it. True greys all three buttons and detaches their handlers; false reattaches
        /// them and restores the save icon. Detaching a handler that is not attached does nothing,
        /// so the user button ends up on UserBase_Click after false even if it was using
        /// Reconnect_Click.
        /// </summary>
        private void SavingAnimation(bool state)
        {
            LoadingPopup.PlacementTarget = SaveBaseButton;
            LoadingPopup.Placement = PlacementMode.Center;
            LoadingPopup.AllowsTransparency = true;
            LoadingPopup.IsOpen = true;
            if (state)
            {
                UserBaseButton.Background = SetBackGround(InactiveColor);
                UserBaseButton.Click -= UserBase_Click;
                LessonBaseButton.Background = SetBackGround(InactiveColor);
                LessonBaseButton.Click -= LessonBase_Click;
                SaveBaseButton.Background = SetBackGround(InactiveColor);
                SaveBaseButton.Click -= SaveBase_Click;
                Label megFeltolthetoLabel = new Label //hátralévő feltölthető fájlok
                {
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Content = (LorbevanLogic.GetFeltolthetoFajlokSzama(LorbevanLogic.CurrentLesson.Uid) - 1).ToString(),
                    Foreground = Brushes.White,
                    FontSize = 20,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };
                SaveBaseButton.Content = megFeltolthetoLabel;
            }
            else
            {
                UserBaseButton.Background = SetBackGround(ActiveColor);
                UserBaseButton.Click += UserBase_Click;
                LessonBaseButton.Background = SetBackGround(ActiveColor);
                LessonBaseButton.Click += LessonBase_Click;
                SaveBaseButton.Background = SetBackGround(ActiveColor);
                SaveBaseButton.Click += SaveBase_Click;
                Image save_as = new Image {
                    Source = new BitmapImage(new Uri("/images/save_as.png", UriKind.Relative)),
                    Style = FindResource("ImageTemplate") as Style
                };
                SaveBaseButton.Content = save_as;
                LoadingPopup.IsOpen = false;
            }
        }

        private void MarCsakXFajlWarningPopup(int megFeltolthetoFajlokSzam)
        {
            MessageBox.Show(Application.Current.MainWindow, $"Már csak {megFeltolthetoFajlokSzam.ToString()} további kép tölthető fel ehhez az órához!", $"Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Besides warning, this clears the chosen lesson and disables saving, because nothing more
        /// can be uploaded for it.
        /// </summary>
        private void NemTolthetoFelTobbFajlWarningPopup()
        {
            LessonBaseButton.Content = LessonBaseImage;
            LorbevanLogic.CurrentLesson = null;
            SaveBaseButton.Background = SetBackGround(InactiveColor);
            SaveBaseButton.Click -= SaveBase_Click;
            MessageBox.Show(Application.Current.MainWindow, $"Nem tölthető fel több kép ehhez az órához!", $"Figyelmeztetés", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Clears the lesson choice and disables saving after a failed upload, so the user has to
        /// pick the lesson again.
        /// </summary>
        private void KepFeltoltesKozbenHibaWarningPopup()
        {
            LessonBaseButton.Content = LessonBaseImage;
            LorbevanLogic.CurrentLesson = null;
            SaveBaseButton.Background = SetBackGround(InactiveColor);
            SaveBaseButton.Click -= SaveBase_Click;
            MessageBox.Show(Application.Current.MainWindow, $"Hiba a kép feltöltése közben. Kérjük ellenőrizze az internetkapcsolatot és próbálja meg később!", $"Hiba", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// An empty or null pattern cancels the binding instead of querying. Any other text is
        /// matched against the institute list.
        /// </summary>
        protected void Institute_PatternChanged(object sender, AutoComplete.AutoCompleteArgs args)
        {
            if (string.IsNullOrEmpty(args.Pattern))
                args.CancelBinding = true;
            else
                args.DataSource = LorbevanLogic.GetInstituteListByPattern(args.Pattern);
        }

        /// <summary>
        /// Re-fetches version details on a background thread and shows a loading popup meanwhile.
        /// The user button goes back to UserBase_Click and UserBaseStackPanel only if details
        /// arrived, a connection exists and the client is enabled. Otherwise a message is shown and
        /// the button keeps Reconnect_Click for another try.
        /// </summary>
        private void Reconnect_Click(object sender, RoutedEventArgs e)
        {
            MainGrid.MouseDown -= OBK_Window_Move;
            LoadingPopup.PlacementTarget = UserBaseButton;
            LoadingPopup.Placement = PlacementMode.Center;
            LoadingPopup.AllowsTransparency = true;
            LoadingPopup.IsOpen = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += (o, args) =>
            {
                VersionHelper.GetLatestVersionDetail();
            };
            bw.RunWorkerCompleted += (o, args) =>
            {
                LoadingPopup.IsOpen = false;
                MainGrid.MouseDown += OBK_Window_Move;
                if (VersionHelper.RemoteVersionDetail != null && VersionHelper.IsInternetConnection && VersionHelper.IsClientEnabled)
                {
                    UserBaseButton.Click -= Reconnect_Click;
                    UserBaseButton.Click += UserBase_Click;
                    UserBaseButton.Content = UserBaseStackPanel;
                }
                else
                { 
                    MessageBox.Show(Constant.NincsInternet, "LORBEVAN OpenBoard Kezelő", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            };
            bw.RunWorkerAsync();
        }
    }
}
