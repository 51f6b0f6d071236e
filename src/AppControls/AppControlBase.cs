using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnodor.Common;
using System.Threading;

namespace Zalnodor.AppControls
{
	/// <summary>
	/// このエディタで利用する全ユーザコントロールの基底コントロールクラス
	/// </summary>
	public class AppControlBase : UserControl
	{
		private EventHandler _setupChildControlEvent;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AppControlBase()
		{
			// These styles together put all painting in OnPaint into a back buffer with no
			// separate background erase. ResizeRedraw repaints the whole control on every resize.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			// This is needed before any derived control or host can set BackColor to
			// Color.Transparent. Without it, Windows Forms rejects that value.
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary>
		/// クライアントにユーザコントロールが公開する子コントロールのイベントを設定する機会を与えます。
		/// </summary>
		[Description("クライアントにユーザコントロールが公開する子コントロールのイベントを設定する機会を与えます。")]
		public event EventHandler SetupChildControlEvent
		{
			// スレッドセーフを実装するために Interlocked を使って正しいスレッドを実装します。
			// 次のコードに存在する競合状態を回避するため、このアプローチで、複数のスレッドが一緒に追加または
			// 削除しようとしていても、適切な代理 (System.Delegate) が取得されることが保証されます。
			// Interlocked は実行可能なコードを厳密に制限して、イベントの代理を実装するてめに必要な正しい実行を
			// 保証するのに適しています。したがって、Interlocked を使って実装された所有権のアプローチは
			// 他のコードのどこよりも優先度が高い必要があります。デッドロックの可能性を回避するために、
			// イベント所有権のコードで他のロック方法を使ったり、その他の待機中のプリミティブを呼び出すことはしません。
			// このガイドラインは一般に、正しいスレッドを作るために Interlocked や他のアトミックなメソッドを使う
			// すべてのコードに当てはまります。
			add
			{
				// Take a snapshot and try to swap in the combined delegate. If another thread
				// changed _setupChildControlEvent in between, CompareExchange returns a different
				// value and the loop retries.
				EventHandler handler = _setupChildControlEvent;
				EventHandler original;
				do
				{
					original = handler;
					System.Delegate combined = System.Delegate.Combine(original, value);
					handler = Interlocked.CompareExchange(ref _setupChildControlEvent, (EventHandler)combined, original);
				}
				while ((object)handler != original);
			}
			remove
			{
				// Same retry rule as add. Removing a handler that is not there leaves
				// _setupChildControlEvent unchanged.
				EventHandler handler = _setupChildControlEvent;
				EventHandler original;
				do
				{
					original = handler;
					System.Delegate remaining = System.Delegate.Remove(original, value);
					handler = Interlocked.CompareExchange(ref _setupChildControlEvent, (EventHandler)remaining, original);
				}
				while ((object)handler != original);
			}
		}

		/// <summary>
		/// SetupChildControlEvent イベントを発生させます。
		/// </summary>
		protected virtual void OnSetupChildControlEvent()
		{
			if (_setupChildControlEvent != null)
			{
				_setupChildControlEvent(this, new EventArgs());
			}
		}

		/// <summary>
		/// Getting called right after the control is created.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// This is raised after base creation, so subscribers wire child control events once,
			// when the control is first created.
			OnSetupChildControlEvent();
		}
	}
}
