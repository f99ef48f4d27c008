/*
 * Maps rows of the SQLite table "player_state_record" to objects and, on first read of
 * FinishedQuest, parses the JSON text in ExtraParameter into a cached list of quest ids;
 * ResetFinishedQuestList drops that cache so the next read parses again.
 */
using EvdaFen.Data;
using System.Collections;
using System.Collections.Generic;
using EvdaFen.SelbeTia;
namespace SelbeTia.Models.DB
{
	[SQLite.Table("player_state_record")]
	public class PlayerStateRecord : IDataAccessObject
	{
		public PlayerStateRecord ()
		{
			
		}
		
		[SQLite.PrimaryKey,SQLite.Column("psr_id")]
		public int PsrId { get;set;}
		
		[SQLite.Indexed,SQLite.Column("device_id")]
		public int DeviceId { get;set;}
		
		[SQLite.Indexed,SQLite.Column("selbetia_user_id")]
		public int SelbeTiaUserId { get;set;}
		
		[SQLite.Column("belong_app")]
		public int BelongApp { get;set;}
		
		[SQLite.Column("level")]
		public int Level { get;set;}
		
		[SQLite.Indexed,SQLite.Column("tutorial_finish")]
		public string TutorialFinish { get;set;}
		
		[SQLite.Column("extra_parameter")]
		public string ExtraParameter { get;set;}
		
		[SQLite.Column("last_update")]
		public int LastUpdate { get; set;}
		
		/// <summary>
		/// Once built, the list ignores later changes to ExtraParameter until
		/// ResetFinishedQuestList clears it.
		/// </summary>
		private List<int> _finishedQuest;
		public List<int> FinishedQuest
		{
			get{
				if(_finishedQuest == null)
				{
					_finishedQuest = new List<int>();
					
					if(!string.IsNullOrEmpty(ExtraParameter))
					{
						Hashtable hashTable =  GlobalData.GetJsonData(ExtraParameter);
						
						if(hashTable != null)
						{
							if(hashTable.ContainsKey("target_quest"))
							{
								ArrayList targetQuests = hashTable["target_quest"] as ArrayList;
								
								// Each "target_quest" entry is parsed as an int, so [3, 7] gives
								// {3, 7}; an empty ExtraParameter, a missing key or a non-array
								// value leaves the list empty.
								for(int j = 0 ; targetQuests != null && j < targetQuests.Count ; j++)
								{
									string quest = targetQuests[j].ToString();
									_finishedQuest.Add(int.Parse(quest));
								}
							}
						}
					}

				}
				
				return _finishedQuest;
			}
		}

		
		public void ResetFinishedQuestList()
		{
			_finishedQuest = null;
		}
		
	}
}
