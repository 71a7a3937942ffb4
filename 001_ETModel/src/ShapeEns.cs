/*
 * Stores one shape's star count under "st" and parses the numeric index into ClassId when the
 * entity is created. AddStar changes the stars in place, and GetDData hands out the entity's
 * read-only data.
 */
using System;

namespace ETModel
{
    public class ShapeEns : IRoleEntity
    {
        public const int LayerLevel = 9;

        public int Star { get { return GetInt("st", 0); } set { SetInt("st", value); } }
        public int ClassId { get; protected set; }

        public ShapeEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
        protected override void OnCreated()
        {
            ClassId = int.Parse(Index);
        }

        public static ShapeEns Create(DContainer container, string index, DData db, bool isDirty)
        {
            return new ShapeEns(container, index, db, isDirty);
        }

        public void AddStar(int star = 1)
        {
            // The amount is added without checks, so a negative argument lowers the star count.
            this.Star += star;
        }

        /// <summary>
        /// The shape's bag as saved.
        /// </summary>
        public DData GetDData()
        {
            return this.GetReadOnlyData();
        }
    }
}
