/*
 * Decides whether a module passes an optional category criterion and an optional protocol
 * criterion; a null criterion places no restriction, so a fresh filter accepts every module. Reset
 * clears both criteria and the filter held by the parent Modules, while Copy duplicates the
 * criteria without the parent link.
 */
using log4net;

namespace Privevex.Noah.Modules
{
	/// <summary>
	///   モジュールのフィルタ定義クラスです。
	/// </summary>
	public class ModuleFilter
	{
		#region Log

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#endregion


		#region メンバ変数

		private Modules parent;
		private ModuleCategory category;
		private Protocol protocol;

		#endregion


		#region メソッド

		/// <summary>
		/// フィルタの状態をリセットします。
		/// </summary>
		public void Reset()
		{
			category = null;
			protocol = null;
			if (Parent != null) Parent.Filter = null;
		}


		/// <summary>
		/// フィルタの状態を複写します。
		/// </summary>
		/// <returns>フィルタのコピー</returns>
		public ModuleFilter Copy()
		{
			ModuleFilter copy = new ModuleFilter();
			// The copy gets new category and protocol objects but no parent, so resetting the copy
			// leaves every Modules untouched.
			copy.category = category != null ? new ModuleCategory(category) : null;
			copy.protocol = protocol != null ? new Protocol(protocol) : null;
			return copy;
		}


		internal bool IsMatch(Module module)
		{
			if (category != null)
			{
				// Categories match by Code only; a mismatch rejects the module before the protocol
				// is examined.
				if (module.Category.Code != category.Code) return false;
			}

			if (protocol != null)
			{
				// Any protocol with the same Number is enough: a filter Number 5 matches protocols
				// 3 and 5, while an empty list fails.
				bool found = false;
				foreach (Protocol item in module.Protocols)
				{
					if (protocol.Number == item.Number)
					{
						found = true;
						break;
					}
				}
				return found;
			}
			return true;
		}

		#endregion


		#region プロパティ

		/// <summary>
		/// カテゴリを取得/設定します。
		/// </summary>
		public ModuleCategory Category
		{
			get { return this.category; }
			set { this.category = value; }
		}


		/// <summary>
		/// プロトコルを取得/設定します。
		/// </summary>
		public Protocol Protocol
		{
			get { return this.protocol; }
			set { this.protocol = value; }
		}


		/// <summary>
		/// 所属するすべてのフィルタ設定を保持しているオブジェクトを取得/設定します。
		/// </summary>
		public Modules Parent
		{
			get { return this.parent; }
			internal set { this.parent = value; }
		}


		#endregion

	}
}
