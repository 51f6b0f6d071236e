/*
 * A list box that tells user-caused selection changes apart from changes made by code and raises
 * extra events only for the user-caused ones. WmReflectCommand sets a flag while the base control
 * handles a reflected command. OnSelectedIndexChanged pushes that flag onto a stack and clears it,
 * so the stack top tells whether the current notification came from the user.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Zalnodor.Utility.Controls
{
	/// <summary>リストボックス(ユーザイベント付き)</summary>
	public class UserEventListBox : System.Windows.Forms.ListBox
	{
		/// <summary>ユーザイベント(SelectIndexChanged)</summary>
		[Description( "ユーザ起因によるSelectedIndexChageイベントです。" )]
		public event EventHandler SelectedIndexChangedByUser;
		/// <summary>ユーザイベント(SelectValueChanged)</summary>
		[Description( "ユーザ起因によるSelectedIndexChageイベントです。" )]
		public event EventHandler SelectedValueChangedByUser;
		
		/// <summary>現在ユーザが操作しているかどうか</summary>
		protected bool _bUserEvent;
		/// <summary>操作順</summary>
		protected System.Collections.Generic.Stack<bool> _stackUserEvents = new System.Collections.Generic.Stack<bool>();
		
		/// <summary>現在ユーザが操作しているかどうか</summary>
		[Description( "現在のイベントがユーザイベントに起因するかを返します。" )]
		[System.ComponentModel.Browsable( false )]
		public bool IsUserEvent
		{
			get
			{
				bool isUserEvent = false;	// 初期値falseにすることによって、
											// 発生しそうにないが
											// Stackが空の場合ユーザイベントでない
											// と返す
				if( 0 < _stackUserEvents.Count )
				{
					// The top of the stack is the flag of the innermost index change being
					// handled.
					isUserEvent = _stackUserEvents.Peek();
				}

				return isUserEvent;
			}
		}
		#region オーバーライドイベント
		/// <summary>現在Windows OSより付加されているメッセージを所得</summary>
		protected override void WmReflectCommand( ref Message m )
		{
			// メッセージが発生した
			_bUserEvent = true;	// 発生

			// finally resets the flag even when the base handler throws, so later code changes are
			// not treated as user input.
			try
			{
				// オーバーライドされた関数を実行する
				base.WmReflectCommand( ref m );
			}
			finally
			{
				// 終了時の通知
				_bUserEvent = false;	// 終了
			}
		}

		/// <summary>インデックス選択変更を所得</summary>
		protected override void OnSelectedIndexChanged( EventArgs e )
		{
			// The flag is pushed and then cleared, so a selection change made by a handler during
			// this notification is recorded as not user-caused; Pop restores the outer level's
			// flag.
			_stackUserEvents.Push( _bUserEvent );
			_bUserEvent = false;
			try
			{
				if( IsUserEvent )
				{
					// ユーザにより強制入力された場合のみOnSelectedIndexChangedByUserを実行
					OnSelectedIndexChangedByUser( e );	// インデックスを選択
				}

				// 普通のイベント通知
				base.OnSelectedIndexChanged( e );
			}
			finally
			{
				_stackUserEvents.Pop();
			}
		}

		/// <summary>値の変更を所得</summary>
		protected override void OnSelectedValueChanged( EventArgs e )
		{
			// A value change raised while a user-caused index change is being handled sees that
			// flag on the stack top; outside any index change the stack is empty and the result is
			// false.
			if( IsUserEvent )
			{
				// ユーザにより強制入力された場合のみOnSelectedValueChangedByUserを実行
				OnSelectedValueChangedByUser( e );	// 値を選択
			}

			// 普通のイベント通知
			base.OnSelectedValueChanged( e );
		}
		#endregion

		#region デフォルトイベント実行
		/// <summary>デフォルトのSelectIndexChangedイベント</summary>
		protected virtual void OnSelectedIndexChangedByUser( EventArgs e )
		{
			if( this.SelectedIndexChangedByUser != null )
			{
				this.SelectedIndexChangedByUser( this, e );
			}
		}
		/// <summary>デフォルトのSelectValueChangedイベント</summary>
		protected virtual void OnSelectedValueChangedByUser( EventArgs e )
		{
			if( this.SelectedValueChangedByUser != null )
			{
				this.SelectedValueChangedByUser( this, e );
			}
		}
		#endregion
	}
}
