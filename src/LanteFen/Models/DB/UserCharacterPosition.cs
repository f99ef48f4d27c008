/*
 * Maps rows of the SQLite table user_character to where a character stands: a generated id, X and
 * Z coordinates and a rotation. Each property reads and writes its own backing field and does
 * nothing else.
 */
using EvdaFen.Data;
using SQLite;

namespace LanteFen.Models.DB
{
    [Table("user_character")]
    public class UserCharacterPosition : IDataAccessObject
    {
        /// <summary>
        /// AutoIncrement together with PrimaryKey lets the database assign the id when a row is
        /// inserted.
        /// </summary>
        [AutoIncrement]
        [Column("user_character_id")]
        [PrimaryKey]
        public int UserCharacterId
        {
            get { return _UserCharacterId; }
            set { _UserCharacterId = value; }
        }
        private int _UserCharacterId;

        /// <summary>
        /// Only X and Z are stored; this mapping has no column for a vertical position.
        /// </summary>
        [Column("position_x")]
        public float PositionX
        {
            get { return _PositionX; }
            set { _PositionX = value; }
        }
        private float _PositionX;

        [Column("position_z")]
        public float PositionZ
        {
            get { return _PositionZ; }
            set { _PositionZ = value; }
        }
        private float _PositionZ;

        [Column("rotation")]
        public float Rotation
        {
            get { return _Rotation; }
            set { _Rotation = value; }
        }
        private float _Rotation;
    }
}
