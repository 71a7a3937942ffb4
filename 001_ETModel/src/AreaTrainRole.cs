/*
 * Holds one role's entry in an area training list and turns it into, and back from, a compact
 * binary form through BufferReader and BufferWriter. Deserialize must read the same fields in the
 * same order and encoding that Serialize writes them, or every later field is misread.
 */
using System;

namespace ETModel
{
	[JsonBinary(111)]
	public class AreaTrainRole : AJsonBinary<AreaTrainRole>
	{
		public long ActorId;
		public int Icon;       
		public int Dist;           
		public int Frame;
		public long Power;     
		public string Name;   
		public int Room;          
		public int Index;          
		public long Time;         
		public bool Double;        
		public Fix64 Addition;    
		public bool IsVip;         
		public long BuffTime;      
		public int BuffLevel;
        public string Guid;


        /// <summary>
        /// ActorId uses the plain Int64 read, while the other integers use variable-length reads.
        /// Frame and Guid are not read here, so they keep whatever value the object already holds.
        /// </summary>
        public override void Deserialize(BufferReader reader)
		{
			this.ActorId = reader.ReadInt64();
			this.Icon = reader.ReadVarLenInt32();
			this.Dist = reader.ReadVarLenInt32();
			this.Power = reader.ReadVarLenInt64();
			this.Name = reader.ReadString();
			this.Room = reader.ReadVarLenInt32();
			this.Index = reader.ReadVarLenInt32();
			this.Time = reader.ReadVarLenInt64();
			this.Double = reader.ReadBool();
			this.Addition = reader.ReadFixed64();
			this.IsVip = reader.ReadBool();
			this.BuffTime = reader.ReadVarLenInt64();
			this.BuffLevel = reader.ReadVarLenInt32();
		
        }

		public override void Serialize(BufferWriter writer)
		{
			writer.WriteInt64(this.ActorId);
			writer.WriteVarLenInt32(this.Icon);
			writer.WriteVarLenInt32(this.Dist);
			writer.WriteVarLenInt64(this.Power);
			writer.WriteString(this.Name);
			writer.WriteVarLenInt32(this.Room);
			writer.WriteVarLenInt32(this.Index);
			writer.WriteVarLenInt64(this.Time);
			writer.WriteBool(this.Double);
			writer.WriteFixed64(this.Addition);
			writer.WriteBool(this.IsVip);
			writer.WriteVarLenInt64(this.BuffTime);
			writer.WriteVarLenInt32(this.BuffLevel);
		}
	}
}
