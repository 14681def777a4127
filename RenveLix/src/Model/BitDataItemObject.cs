/*
 * Exposes one bit of a DataItemObject as a bindable value and reads and writes it in place in the
 * parent's Datas and DatasTemp arrays. The bit offset selects a byte and a bit within it, and the
 * byte index is mirrored when the parent is big-endian. Text properties format and parse the bit
 * as 0 or 1. The relay commands are only holders that other code assigns.
 */
using System;
using RenveLix.Model;
using BoxPconn;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using LanguageSetting;
using System.Linq.Expressions;

namespace RenveLix.Model
{
	public class BitDataItemObject : ObservableObject
	{
		private readonly DataItemObject _dataItemObject;

		private readonly byte _bitOffset;

		private bool _isSelect;

		private readonly string _text;

		private RelayCommand _updateTempDataCommand;

		private RelayCommand _downAllDataCommand;

		private RelayCommand _downCurrentCommand;

		private RelayCommand _updateAllHexCommand;

		private RelayCommand _updateSameTypeValueCommand;

		public DataItemObject DataItemObject
		{
			get
			{
				return _dataItemObject;
			}
		}

		public byte BitOffset
		{
			get
			{
				return _bitOffset;
			}
		}

		/// <summary>
		/// Example with length 4 and BitOffset 10: little-endian gives byte 10/8 = 1, big-endian
		/// gives 4 - 1 - 1 = 2, counting from the far end.
		/// </summary>
		private int OffIndex
		{
			get
			{
				if (!DataItemObject.IsBigEndian)
				{
					return BitOffset / 8;
				}
				return DataItemObject.DataItemDatalength - BitOffset / 8 - 1;
			}
		}

		private int OffSet
		{
			get
			{
				return BitOffset % 8;
			}
		}

		public byte Data
		{
			get
			{
				// Shifts the chosen byte right by OffSet and masks the lowest bit, so the result
				// is 0 or 1.
				return (byte)((DataItemObject.Datas[OffIndex] >> OffSet) & 1);
			}
			set
			{
				if (value == 0)
				{
					// Changes only this bit of the shared byte; sibling bit objects on the same
					// byte see it on their next read but receive no notification.
					DataItemObject.Datas[OffIndex] &= (byte)(~(1 << OffSet));
					RaisePropertyChanged<byte>(() => Data);
				}
				else if (value == 1)
				{
					DataItemObject.Datas[OffIndex] |= (byte)(1 << OffSet);
					RaisePropertyChanged<byte>(() => Data);
				}
				else
				{
					// Any value other than 0 or 1 is rejected with a localized message.
					throw new IndexOutOfRangeException(L_WPF.ErrorDataEditInvalid);
				}
			}
		}

		public byte DataTemp
		{
			get
			{
				return (byte)((DataItemObject.DatasTemp[OffIndex] >> OffSet) & 1);
			}
			set
			{
				if (value == 0)
				{
					DataItemObject.DatasTemp[OffIndex] &= (byte)(~(1 << OffSet));
					RaisePropertyChanged<byte>(() => DataTemp);
				}
				else if (value == 1)
				{
					DataItemObject.DatasTemp[OffIndex] |= (byte)(1 << OffSet);
					RaisePropertyChanged<byte>(() => DataTemp);
				}
				else
				{
					throw new IndexOutOfRangeException(L_WPF.ErrorDataEditInvalid);
				}
			}
		}

		public string DataType
		{
			get
			{
				return L_WPF.RALTAVAN_DataBitText;
			}
		}

		public string DatasTempText
		{
			get
			{
				return DataTemp.ToString();
			}
			set
			{
				// byte.Parse throws on non-numeric or over-255 text, and a parsed value from 2 to
				// 255 is then rejected by the DataTemp setter.
				DataTemp = byte.Parse(value);
				RaisePropertyChanged<string>(() => DatasTempText);
			}
		}

		public string DatasText
		{
			get
			{
				return Data.ToString();
			}
			set
			{
				Data = byte.Parse(value);
				RaisePropertyChanged<string>(() => DatasText);
			}
		}

		public bool IsSelect
		{
			get
			{
				return _isSelect;
			}
			set
			{
				_isSelect = value;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
		}

		public int Level
		{
			get
			{
				return 1;
			}
		}

		public RelayCommand UpdateTempDataCommand
		{
			get
			{
				return _updateTempDataCommand;
			}
			set
			{
				_updateTempDataCommand = value;
			}
		}

		public RelayCommand DownAllDataCommand
		{
			get
			{
				return _downAllDataCommand;
			}
			set
			{
				_downAllDataCommand = value;
			}
		}

		public RelayCommand DownCurrentCommand
		{
			get
			{
				return _downCurrentCommand;
			}
			set
			{
				_downCurrentCommand = value;
			}
		}

		public RelayCommand UpdateAllHexCommand
		{
			get
			{
				return _updateAllHexCommand;
			}
			set
			{
				_updateAllHexCommand = value;
			}
		}

		public RelayCommand UpdateSameTypeValueCommand
		{
			get
			{
				return _updateSameTypeValueCommand;
			}
			set
			{
				_updateSameTypeValueCommand = value;
			}
		}

		/// <summary>
		/// The offset is not checked here; one that maps outside the arrays fails only when a bit
		/// property is accessed.
		/// </summary>
		public BitDataItemObject(DataItemObject dataItemObject, string name, byte bitoffSet)
		{
			_dataItemObject = dataItemObject;
			_text = name;
			_bitOffset = bitoffSet;
		}
	}
}
