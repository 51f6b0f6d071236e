/*
 * Holds an immutable playlist description, made up of an ID, a name and a kind, that sorts by
 * name.
 */
using System;


namespace Zalnodor.Music.Types {
    public class PlaylistModel : IComparable<PlaylistModel> {
        public enum EnumKind {
            Static,
            Dynamic,
            Crossfade
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public EnumKind Kind { get; private set; }


        public PlaylistModel(string playlistID, string playlistName, EnumKind playlistKind) {
            this.ID = playlistID;
            this.Name = playlistName;
            this.Kind = playlistKind;
        }


        public int CompareTo(PlaylistModel other) {
            // Orders by Name only, using culture-sensitive string comparison, so two playlists
            // with the same name compare equal whatever their IDs. Both other and Name must be
            // non-null.
            return this.Name.CompareTo(other.Name);
        }
    }


}
