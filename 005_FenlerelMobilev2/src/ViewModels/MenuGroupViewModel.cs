/*
 * Groups product list items under a menu heading with a name, ID, image and display flags, so a
 * grouped list can bind to both the items and the heading. The flags raise change notifications
 * through the collection's own PropertyChanged event.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Fenlerel.Common.DomainClasses;

namespace Fenlerel.Mobile.v2.ViewModels
{
    public class MenuGroupViewModel : ObservableCollection<ProductListItemViewModel>
    {
        bool expanded;
        /// <summary>
        /// Starts true, unlike the other flags.
        /// </summary>
        bool showExpanded = true;
        bool isClosed;
        bool isHidden;

        public string Name { get; set; }
        public Guid Id { get; set; }
        public string Image { get; set; }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                // Only Expanded skips notifying when the value is unchanged. The other three flags
                // notify on every set, even when the value is the same.
                if (expanded != value)
                {
                    expanded = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expanded)));
                }
            }
        }

        public bool ShowExpanded
        {
            get { return showExpanded; }
            set
            {
                showExpanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowExpanded)));
            }
        }

        public bool IsClosed
        {
            get { return isClosed; }
            set
            {
                isClosed = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsClosed)));
            }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsHidden)));
            }
        }
    }
}
