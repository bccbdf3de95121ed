/*
 * Stores one selected string and one list of strings as a bindable row, raising PropertyChanged
 * with the property's name whenever either is set to a different value.
 */
using GenericParsing;
using LinkerObjects;
using Microsoft.Win32;
using ShoperSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;

namespace valdeVex
{
    public class SchematRow : INotifyPropertyChanged
    {
        private string _WybranePole;
        public string WybranePole
        {
            get { return _WybranePole; }
            set
            {
                // Strings compare by value, so assigning equal text raises no event.
                if (_WybranePole != value)
                {
                    _WybranePole = value;
                    FirePropertyChanged(nameof(WybranePole));
                }
            }
        }

        private List<string> _ListaPolTw;
        public List<string> ListaPolTw
        {
            get { return _ListaPolTw; }
            set
            {
                // Reference comparison: adding or removing items in the current list raises no
                // event; only assigning another list instance does.
                if (_ListaPolTw != value)
                {
                    _ListaPolTw = value;
                    FirePropertyChanged(nameof(ListaPolTw));
                }
            }
        }

        /// <summary>
        /// Applies to the event's backing field, so subscribers are left out when a formatter that
        /// honours NonSerialized serializes the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        private void FirePropertyChanged(string propertyName)
        {
            // The event is null while nobody has subscribed, so invoking it unchecked would throw.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
