/*
 * Two WPF helpers: one makes pending render-priority work run so an element repaints during a long
 * operation, and the other adds a timestamped, colour-coded entry to a log ListBox and scrolls to
 * it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static UstawieniaGlobalne;

namespace valdeVex
{
    public static class FunkcjeUI
    {
        public static void Refresh(this UIElement uiElement)
        {
            Action action = delegate { };
            // Invoke waits until the empty delegate runs at Render priority, so queued work at
            // that priority or higher, such as layout and drawing, is done first.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, action);
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, action);
        }

        public static void DodajLogListBox(ListBox listBox, WiadomoscLoga wiadomosc)
        {
            // Once the box holds 3001 entries, the next call empties it, so that call's entry
            // starts a list of one.
            if(listBox.Items.Count > 3000)
            {
                listBox.Items.Clear();
            }

            ListBoxItem lbI = new ListBoxItem();

            lbI.Content = DateTime.Now.ToString() + ": " + wiadomosc.Wiadomosc;

            switch (wiadomosc.RodzajInfo)
            {
                case ERodzajInfo.Blad:
                    lbI.Foreground = KolorBledu;
                    break;
                case ERodzajInfo.Ostrzezenie:
                    lbI.Foreground = KolorOstrzezenia;
                    break;
                case ERodzajInfo.Sukces:
                    lbI.Foreground = KolorSukces;
                    break;
                case ERodzajInfo.Informacja:
                    lbI.FontWeight = FontWeights.Bold;
                    break;
            }

            listBox.Items.Add(lbI);
            listBox.ScrollIntoView(listBox.Items[listBox.Items.Count - 1]);
        }
    }
}
