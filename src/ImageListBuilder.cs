/*
 * Builds the image-list contents for the main window as lists of named items. Some lists use real
 * resource images and others use 16×16 blank placeholders. Each method returns a new list on every
 * call, so callers can add the items to their own image lists independently.
 */
using System;
using System.Collections.Generic;
using Zalnodor.Controls;

namespace Zalnodor
{
    /// <summary>
    /// メイン画面のイメージリストの中身を作る。絵のないものは空白の画像にする。
    /// </summary>
    internal static class ImageListBuilder
    {
        /// <summary>
        /// ライブラリ・ターゲットツリーのアイコン。IxdavoLibraryTargetTreeViewNodeIconIndex の順
        /// </summary>
        public static List<IxdavoImgaeListItem> BuidLibraryTargetViewIcons()
        {
            // Enum.GetValues returns values in ascending numeric order. With None skipped, each
            // item's position is that value's rank among the remaining members, and its key is the
            // member name.
            List<IxdavoImgaeListItem> items = new List<IxdavoImgaeListItem>();
            foreach (IxdavoLibraryTargetTreeViewNodeIconIndex index in Enum.GetValues(typeof(IxdavoLibraryTargetTreeViewNodeIconIndex)))
            {
                if (index != IxdavoLibraryTargetTreeViewNodeIconIndex.None)
                {
                    items.Add(new IxdavoImgaeListItem(index.ToString(), CommonImageResource.Blank(16, 16)));
                }
            }
            return items;
        }

        /// <summary>
        /// 楽曲検索のバックグラウンド解析ボタンのアニメーション
        /// </summary>
        public static List<IxdavoImgaeListItem> BuidLassoBackAnalysisAnimeImages()
        {
            // The ten frames are added in playback order 01 to 10. Whoever cycles the animation
            // relies on this order as well as on the keys.
            List<IxdavoImgaeListItem> items = new List<IxdavoImgaeListItem>();
            items.Add(new IxdavoImgaeListItem("progress_ani01", CommonImageResource.progress_ani01));
            items.Add(new IxdavoImgaeListItem("progress_ani02", CommonImageResource.progress_ani02));
            items.Add(new IxdavoImgaeListItem("progress_ani03", CommonImageResource.progress_ani03));
            items.Add(new IxdavoImgaeListItem("progress_ani04", CommonImageResource.progress_ani04));
            items.Add(new IxdavoImgaeListItem("progress_ani05", CommonImageResource.progress_ani05));
            items.Add(new IxdavoImgaeListItem("progress_ani06", CommonImageResource.progress_ani06));
            items.Add(new IxdavoImgaeListItem("progress_ani07", CommonImageResource.progress_ani07));
            items.Add(new IxdavoImgaeListItem("progress_ani08", CommonImageResource.progress_ani08));
            items.Add(new IxdavoImgaeListItem("progress_ani09", CommonImageResource.progress_ani09));
            items.Add(new IxdavoImgaeListItem("progress_ani10", CommonImageResource.progress_ani10));
            return items;
        }

        /// <summary>
        /// アーティスト・アルバムリストの楽曲検索状態のアイコン(名前で引く)
        /// </summary>
        public static List<IxdavoImgaeListItem> BuildLassoStatusIcons()
        {
            List<IxdavoImgaeListItem> items = new List<IxdavoImgaeListItem>();
            // These five keys are the names callers look up; every entry gets the same blank
            // image.
            foreach (string name in new string[] { "StateNotYet", "StateLookingUp", "StateFinished", "StateNoData", "StateNoFinished" })
            {
                items.Add(new IxdavoImgaeListItem(name, CommonImageResource.Blank(16, 16)));
            }
            return items;
        }
    }
}
