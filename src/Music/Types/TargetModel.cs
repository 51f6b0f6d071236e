/*
 * Describes a USB or CD target by ID, name and kind. It carries a playlist list that starts empty
 * and an icon that can be set later. Targets sort by name.
 */
using System;
using System.Collections.Generic;

namespace Zalnodor.Music.Types {
    public class TargetModel : IComparable<TargetModel> {
        public enum EnumKind {
            USB,
            CD
        }

        public uint ID { get; private set; }
        public string Name { get; private set; }
        public EnumKind Kind { get; private set; }
        /// <summary>
        /// Callers cannot swap the list for another, but they can add and remove playlists in it.
        /// </summary>
        public IList<PlaylistModel> Playlists { get; private set; }
        public IPictureContents Icon { get; set; }


        public TargetModel(uint targetID, string targetName, EnumKind targetKind) {
            // public
            this.ID = targetID;
            this.Name = targetName;
            this.Kind = targetKind;

            // internal setting.
            this.Playlists = new List<PlaylistModel>();
        }


        public int CompareTo(TargetModel other) {
            // Compares by Name alone, using culture-sensitive string comparison. Neither other nor
            // Name may be null.
            return this.Name.CompareTo(other.Name);
        }
    }
}
