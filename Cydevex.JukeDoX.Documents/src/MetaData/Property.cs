/*
 * Holds one named, typed metadata value and raises PropertyChanged when Value is set to something
 * different. Name, Type and Description are fixed at construction, and Description is taken from
 * the PropertyType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Documents.MetaData
{
	public class Property : INotifyPropertyChanged
	{
		private string _Value;

		/// <summary>
		/// Writes the backing field directly, so a value given here raises no change notification.
		/// </summary>
		public Property(string name, PropertyType t, string value) : this(name, t)
		{
			_Value = value;
		}
		public Property(string name, PropertyType t)
		{
			this.Name = name;
			this.Type = t;
			this.Description = t.GetDescription();
		}

		public string Name { get;}
		public PropertyType Type { get; }

		public string Description { get; }
		public string Value
		{
			get
			{
				return _Value;
			}
			set
			{
				this.SetField(ref _Value, value);
			}
		}

		public override string ToString()
		{
			return "プロパティ名 " + Name + ", 値 " + Value;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Uses the default equality comparer, so setting an equal value returns false and raises
		/// nothing. CallerMemberName supplies "Value" when this is called from that setter.
		/// </summary>
		protected virtual bool SetField<T>(ref T field, T value,
																[CallerMemberName] string name = "")
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return false;

			field = value;
			RaisePropertyChanged(name);
			return true;
		}
		/// <summary>
		/// The null-conditional call makes raising the event a no-op when nothing is subscribed.
		/// </summary>
		protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
							=> this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

}
