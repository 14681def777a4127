using System;
using System.IO;
using System.Linq;
using System.Windows;
using RenveLix.Loggers;
using CnifLibX;
using GalaSoft.MvvmLight.Messaging;

namespace RenveLix
{
	public class LogClear
	{
		public LogClear(string Path, uint Datas, ILog log)
		{
			this._datas = ((Datas <= 1U) ? 1U : Datas);
			this._path = Path;
			this.defaultLogger = log;
			this.Clear();
		}

		private void Clear()
		{
			this.DoDelete();
		}
		public void DoDelete()
		{
			this.DeleteOldFiles(this._path, this._datas);
		}

		public ILog DoLogger
		{
			get
			{
				return this.defaultLogger;
			}
		}

		private bool DeleteOldFiles(string dir, uint days)
		{
			bool result;
			try
			{
				if (!Directory.Exists(dir))
				{
					Directory.CreateDirectory(dir);
				}
				if (days < 1U)
				{
					this.DoLogger.Error(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8));
					result = false;
				}
				else
				{
					DateTime now = DateTime.Now;
					string text = "";
					foreach (string text2 in from f in Directory.GetFileSystemEntries(dir)
					where File.Exists(f)
					select f)
					{
						DateTime creationTime = File.GetCreationTime(text2);
						long ticks = (now.Ticks - creationTime.Ticks);
						TimeSpan timeSpan = new TimeSpan(ticks);
						if (timeSpan.TotalDays > days)
						{
							text = text + Path.GetFileNameWithoutExtension(text2) + Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8);
							File.Delete(text2);
						}
					}
					if (text != "")
					{
						this.DoLogger.Info(LanguageSetting.AIOStringInfo.LoggingClean + Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8) + text);
					}
					result = true;
				}
			}
			catch (Exception ex)
			{
				this.DoLogger.Error(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8) + ex);
				result = false;
			}
			return result;
		}

		private ILog defaultLogger;

		private string _path;

		private uint _datas;
	}

	public abstract class CommandBase<TMessage>
	{
		public CommandBase(Action<TMessage> action)
		{
			this.Action = action;
		}
		public CommandBase(TMessage message)
		{
			this.Message = message;
		}
		public virtual void Send<TTarget>()
		{
			AIOMessage.Send<TMessage, TTarget>(this);
		}
		public virtual void Subscribe(object recipient)
		{
			AIOMessage.Subscribe<TMessage>(this, recipient);
		}
		public TMessage Message { get; protected set; }
		public Action<TMessage> Action { get; protected set; }
	}

	public static class AIOMessage
	{
		public static void Send<TMessage, TTarget>(this CommandBase<TMessage> command)
		{
			Messenger.Default.Send<TMessage, TTarget>(command.Message);
		}
		public static void Subscribe<TMessage>(this CommandBase<TMessage> command, object recipient)
		{
			if (command.Action == null)
			{
				throw new Exception(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8));
			}
			Messenger.Default.Register<TMessage>(recipient, command.GetType(), command.Action, false);
		}

		public static void Send<TMessage>(this CommandBase<TMessage> command)
		{
			if (command.Message == null)
			{
				throw new Exception(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8));
			}
			Messenger.Default.Send<TMessage>(command.Message, command.GetType());
		}

		public static void Unregister(object recipient)
		{
			Messenger.Default.Unregister(recipient);
		}
	}

	public sealed class LoggerFactory
	{
		public static ILog GetLogger()
		{
			return LoggerFactory._log;
		}

		private LoggerFactory()
		{
		}

		private static readonly ILog _log = new DefaultLogger();
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class LoggerSourceAttribute : Attribute
	{
		public LoggerSourceAttribute()
		{
		}
		public string ClassName { get; set; }
	}

	public class LogItem
	{

		public LogItem(LogLevel level, string from, string message, Exception ex)
		{
			this.Date = DateTime.Now.Date.ToString(Blade_IOuk.o6JuNofyzO9xWRhW36("　　　　　　", -8));
			this.Time = DateTime.Now.ToLongTimeString();
			this.Level = level;
			this.From = from;
			this.Message = message;
			this.ErrException = ex;
		}
		public LogItem(LogLevel level, string from, string message) : this(level, from, message, null)
		{
		}
		public LogItem(string from, string message) : this(LogLevel.Info, from, message)
		{
		}
		public LogLevel Level { get; private set; }
		public string Date { get; private set; }
		public string Time { get; private set; }
		public string From { get; private set; }
		public string Method { get; private set; }

		public string Message { get; private set; }

		public override string ToString()
		{
			return string.Format(Blade_IOuk.o6JuNofyzO9xWRhW36("　　　　", -8), new object[]
			{
				this.Level.ToString(),
				this.Date,
				this.Time,
				this.From,
				this.Message
			});
		}
		public Exception ErrException { get; private set; }
	}
	public static class MessagesManager
	{
		public static void Send<TMessage>(string token, TMessage message)
		{
			Messenger.Default.Send<TMessage>(message, token);
		}

		public static void Subscribe<TMessage>(string token, object recipient, Action<TMessage> action)
		{
			Messenger.Default.Register<TMessage>(recipient, token, action, false);
		}

		public const string MainShowMessage = "Main_ShowMessage";
	}

	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			try
			{
				base.OnStartup(e);
				this.InitConfig();
			}
			catch (Exception ex)
			{
				this.Logger.Error(ex.Message, ex);
			}
		}
		public ILog Logger
		{
			get
			{
				return LoggerFactory.GetLogger();
			}
		}
		private void InitConfig()
		{
			GloableConfigManager.LoadConfig();
			ProjectBill projectBill = ProjectBill.ImportProject(GloableConfigManager.Instance.CnifPath, Blade_IOuk.o6JuNofyzO9xWRhW36("　　", -8));
			if (projectBill == null)
			{
				this.Logger.Warning(LanguageSetting.AIOStringInfo.ErrCanNotLoadStringInfo);
			}
			ProjectBill.CurrentLanguage = GloableConfigManager.Instance.CurrentLanguage;
			try
			{
				Tuple<MahApps.Metro.AppTheme, MahApps.Metro.Accent> tuple = MahApps.Metro.ThemeManager.DetectAppStyle(Current);
				MahApps.Metro.Accent accent = MahApps.Metro.ThemeManager.GetAccent(GloableConfigManager.Instance.Accent);
				MahApps.Metro.ThemeManager.ChangeAppStyle(Current, accent, tuple.Item1);
			}
			catch
			{
				this.Logger.Warning(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8));
			}
			new LogClear(AppDomain.CurrentDomain.BaseDirectory + Blade_IOuk.o6JuNofyzO9xWRhW36("　　　", -8), 5U, this.Logger);
			if (!GloableConfigManager.Instance.CurrentLanguage.Equals(Blade_IOuk.o6JuNofyzO9xWRhW36("　", -8)))
			{
				ResourceDictionary resourceDictionary = null;
				string text = "";
				if (!GloableConfigManager.Instance.CurrentLanguage.ToLower().Equals(Blade_IOuk.o6JuNofyzO9xWRhW36("　　　　", -8)))
				{
					text = GloableConfigManager.Instance.LanguageDir + GloableConfigManager.Instance.CurrentLanguage + Blade_IOuk.o6JuNofyzO9xWRhW36("　　　　　　　", -8);
					try
					{
						resourceDictionary = (LoadComponent(new Uri(text, UriKind.Relative)) as ResourceDictionary);
					}
					catch
					{
						this.Logger.Warning(string.Format(LanguageSetting.AIOStringInfo.ErrCanNotLoadLanguageFile, text));
					}
					if (resourceDictionary != null)
					{
						base.Resources.MergedDictionaries.Add(resourceDictionary);
					}
				}
			}
		}
	}
}
