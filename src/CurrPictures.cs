/*
 * Keeps a nine-slot page of the pictures in SoltezaDeviceColorScreenPictures.Current whose Type
 * matches the current device type. The constructor fills page 1, SelectPage refills the same slots
 * for another page, and RefreshTotal recounts the pages. Slots past the last match hold null, and
 * each slot change raises PropertyChanged for Pics.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using client.Entities;
using System.Collections.Generic;
using System;

namespace client
{
	public class CurrPictures : INotifyPropertyChanged
	{
		private readonly ObservableCollection<Picture> pics;

		public ObservableCollection<Picture> Pics => pics;

		public int TotalPage
		{
			get;
			set;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public CurrPictures()
		{
			pics = new ObservableCollection<Picture>();
			pics.CollectionChanged += Pics_CollectionChanged;
			// The slots start as page 1, and fewer than nine matches leave the remaining slots
			// null, so Pics starts with nine entries.
			List<Picture> list = SoltezaDeviceColorScreenPictures.Current.pictures.FindAll((Picture p) => p.Type == SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType);
			for (int i = 0; i < 9; i++)
			{
				pics.Add(i < list.Count ? list[i] : null);
			}
			RefreshTotal();
		}

		public void RefreshTotal()
		{
			int count = SoltezaDeviceColorScreenPictures.Current.pictures.FindAll((Picture p) => p.Type == SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType).Count;
			// Rounds up. For example, 19 matches give 19 / 9 = 2 with remainder 1, so 3 pages,
			// while 0 matches give 0 pages.
			TotalPage = count / 9;
			if (count % 9 > 0)
			{
				TotalPage++;
			}
		}

		public void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void Pics_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Each slot assignment fires this, so one SelectPage call raises nine notifications.
			OnPropertyChanged("Pics");
		}

		public void SelectPage(int page)
		{
			List<Picture> list = SoltezaDeviceColorScreenPictures.Current.pictures.FindAll((Picture p) => p.Type == SoltezaDeviceColorScreen.CurrentDevice.CurrentDeviceType);
			int count = list.Count;
			for (int i = 0; i < 9; i++)
			{
				// Pages are 1-based: page 2 fills slots 0..8 from list indices 9..17. Page 0, which
				// the windows ask for once no picture of the type is left, fills none.
				int num = i + (page - 1) * 9;
				if (num < 0 || num >= count)
				{
					pics[i] = null;
				}
				else
				{
					pics[i] = list[num];
				}
			}
		}
	}
}
