/*
 * Fills a help TextBlock with guidance chosen by the name of the control the user is looking at,
 * then briefly flashes its background to mark the change. Both PobierzPomoc overloads end in the
 * string one. That overload clears the block, writes the content through WskazowkiPomocWartosci by
 * way of a name switch, runs the two-stage colour flash and may finally append an image link. Each
 * step runs inside try blocks that swallow exceptions, so a failure leaves the block partly filled
 * rather than reaching the caller.
 */
using valdeVex.WskazowkiPomocNs;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;

namespace valdeVex
{
    public static class WskazowkiPomoc
    {
        /// <summary>
        /// Uses the control's Name as the lookup key. A null control leaves the TextBlock
        /// untouched, unlike the string overload, where an unknown or null name still yields the
        /// default help.
        /// </summary>
        public static void PobierzPomoc(TextBlock tb, Control kontrolkaDoOpisu)
        {
            try
            {
                if (kontrolkaDoOpisu != null)
                {
                    PobierzPomoc(tb, kontrolkaDoOpisu.Name);
                }
            }
            catch (Exception ex)
            { }
        }

        public static void PobierzPomoc(TextBlock tb, string nazwa)
        {
            try
            {
                // Each call replaces the previous help, so the old inlines are removed first;
                // without this the texts would pile up.
                tb.Inlines.Clear();
                // Alignment is reset on every call because UstawReklame switches it to Center for
                // one name, and that setting would otherwise stick for the next help shown.
                tb.TextAlignment = TextAlignment.Justify;
                PobierzPomocOKontrolce(tb, nazwa);
                // The animation has its own try so that a failure there, for example a Background
                // that is not a SolidColorBrush, still lets UstawReklame run.
                try
                {
                    AnimujPoZmienie(tb);
                }
                catch (Exception exe)
                { }

                // Runs last so its block lands after the help content already added.
                UstawReklame(tb, nazwa);
            }
            catch (Exception ex)
            {
                ;
            }
        }

        /// <summary>
        /// Clicking the hyperlink raises this event, and the handler passes the absolute URI to
        /// Process.Start to open it outside the application.
        /// </summary>
        private static void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
        }

        /// <summary>
        /// Adds content only when nazwa equals "Towary_Synchronizacja"; any other name returns
        /// without change. That name has no case in PobierzPomocOKontrolce, so the block follows
        /// the default help text.
        /// </summary>
        private static void UstawReklame(TextBlock tb, string nazwa)
        {
            if (nazwa == "Towary_Synchronizacja")
            {
                // Centered so the heading and image sit in the middle, overriding the Justify set
                // by PobierzPomoc.
                tb.TextAlignment = TextAlignment.Center;

                tb.Inlines.Add(new LineBreak());
                tb.Inlines.Add(new Bold(new Run("Może Cie zainteresować:")));
                tb.Inlines.Add(new LineBreak());
                tb.Inlines.Add(new LineBreak());

                Hyperlink hyperlink = new Hyperlink();
                hyperlink.NavigateUri = new System.Uri("https://www.software-house.example/realizacje/programy/subiekt_import_xls.html");
                // Without this handler clicking would do nothing, as a TextBlock outside a
                // navigation host does not follow NavigateUri by itself.
                hyperlink.RequestNavigate += Hyperlink_RequestNavigate;

                Image image = new Image();
                BitmapImage logo = new BitmapImage();
                // BeginInit and EndInit wrap the UriSource assignment so the bitmap loads once,
                // with the source already set.
                logo.BeginInit();
                // The pack URI reads an image compiled into the application's resources.
                logo.UriSource = new Uri("pack://application:,,,/Resources/gt_towary_box.png");
                logo.EndInit();
                image.Source = logo;

                // Wrapping the image in an InlineUIContainer lets a UI element sit inside the
                // hyperlink's inline content, so clicking the picture triggers the link.
                InlineUIContainer container = new InlineUIContainer(image);
                hyperlink.Inlines.Add(container);
                tb.Inlines.Add(hyperlink);
            }
        }



        /// <summary>
        /// Maps a control name to the WskazowkiPomocWartosci method that writes its help into tb.
        /// Matching is exact and case-sensitive. A null or unlisted name, such as
        /// "Towary_Synchronizacja", falls to default and gets Pobierz_Domyslna.
        /// </summary>
        private static void PobierzPomocOKontrolce(TextBlock tb, string nazwa)
        {
            switch (nazwa)
            {
                case "groupBoxInfo":
                    {
                        WskazowkiPomocWartosci.Pobierz_GroupBoxInfo(tb);
                        break;
                    }
                case "expanderPolaczenieZBaza":
                    {
                        WskazowkiPomocWartosci.Pobierz_ExpanderPolaczeniaZBaza(tb);
                        break;
                    }
                case "expanderPolaczenieAPI":
                    {
                        WskazowkiPomocWartosci.Pobierz_ExpanderPolaczeniaZeSklepem(tb);
                        break;
                    }
                case "expanderPolaczenieNexo":
                    {
                        WskazowkiPomocWartosci.Pobierz_ExpanderPolaczeniaZNexo(tb);
                        break;
                    }
                case "expanderPolaczenieValdeVex":
                    {
                        WskazowkiPomocWartosci.Pobierz_ExpanderPolaczeniaZvaldeVexem(tb);
                        break;
                    }
                case "expanderLicencja":
                    {
                        WskazowkiPomocWartosci.Pobierz_ExpanderLicencji(tb);
                        break;
                    }
                case "Towary_Kategorie":
                    {
                        WskazowkiPomocWartosci.Pobierz_DomyslnaTwKategoria(tb);
                        break;
                    }
                case "Towary_Parametry":
                    {
                        WskazowkiPomocWartosci.Pobierz_DomyslnaTwParametry(tb);
                        break;
                    }
                case "Towary_Import":
                    {
                        WskazowkiPomocWartosci.Pobierz_DomyslnaTwImport(tb);
                        break;
                    }
                case "expanderAtrybuty":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwExpanderAtrybuty(tb);
                        break;
                    }
                case "expanderCechy":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwExpanderCechy(tb);
                        break;
                    }
                case "tw_textBoxSeparator":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwSeparator(tb);
                        break;
                    }
                case "tw_buttonSubiektShoper":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwButtonSubiektPresta(tb);
                        break;
                    }
                case "tw_buttonShoperSubiekt":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwButtonPrestaSubiekt(tb);
                        break;
                    }
                case "tw_checkBoxUsunZdjeciaShop":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwUsunZdjeciaPrestaCheckBox(tb);
                        break;
                    }
                case "tw_checkBoxTylkoCeny":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwTylkoCenyPrestaCheckBox(tb);
                        break;
                    }
                case "tw_updImpRadioButton":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwUpdImpRadioButton(tb);
                        break;
                    }
                case "impRadioButton":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwImpRadioButton(tb);
                        break;
                    }
                case "tw_updRadioButton":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwUpdRadioButton(tb);
                        break;
                    }
                case "updImpAllRadioButton":
                    {
                        WskazowkiPomocWartosci.Pobierz_TwUpdImpAllRadioButton(tb);
                        break;
                    }
                case "Stany":
                    {
                        WskazowkiPomocWartosci.Pobierz_Stany(tb);
                        break;
                    }
                case "Zamowienia":
                    {
                        WskazowkiPomocWartosci.Pobierz_Zamowienia(tb);
                        break;
                    }
                default:
                    {
                        WskazowkiPomocWartosci.Pobierz_Domyslna(tb);
                        break;
                    }
            }
        }

        /// <summary>
        /// Flashes the TextBlock background by animating the Color of its SolidColorBrush through
        /// two storyboards of 300 ms each, 600 ms in total.
        /// </summary>
        private static void AnimujPoZmienie(TextBlock tb)
        {
            // Fades from alpha 00, fully transparent, to alpha FF, so the colour appears over 300
            // ms.
            ColorAnimation firstAnimation = new ColorAnimation();
            firstAnimation.From = (Color)ColorConverter.ConvertFromString("#00ffea00");
            firstAnimation.To = (Color)ColorConverter.ConvertFromString("#FFE0EA12");
            firstAnimation.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard firstStoryboard = new Storyboard();
            firstStoryboard.Children.Add(firstAnimation);
            Storyboard.SetTarget(firstAnimation, tb);
            // This path needs tb.Background to hold a SolidColorBrush. Otherwise the property
            // cannot be resolved, Begin throws, and the catch in PobierzPomoc ignores it.
            Storyboard.SetTargetProperty(firstAnimation, new PropertyPath("(TextBlock.Background).(SolidColorBrush.Color)"));
            firstStoryboard.Begin();

            // Starts when the first one ends and goes from the opaque colour back to transparent
            // over 300 ms. It is composed after the first, so the fade-in keeps running until then;
            // with the default HoldEnd fill, the background stays transparent afterwards.
            ColorAnimation secondAnimation = new ColorAnimation();
            secondAnimation.BeginTime = TimeSpan.FromMilliseconds(300);
            secondAnimation.From = (Color)ColorConverter.ConvertFromString("#FFE0EA12");
            secondAnimation.To = (Color)ColorConverter.ConvertFromString("#00ffea00");
            secondAnimation.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard secondStoryboard = new Storyboard();
            secondStoryboard.Children.Add(secondAnimation);
            Storyboard.SetTarget(secondAnimation, tb);
            Storyboard.SetTargetProperty(secondAnimation, new PropertyPath("(TextBlock.Background).(SolidColorBrush.Color)"));
            secondStoryboard.Begin(tb, HandoffBehavior.Compose);
        }
    }
}
