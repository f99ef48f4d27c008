#define EVDAFEN_DEBUG_TRACE
using System;

#if EVDAFEN_DEBUG_TRACE
using System.Diagnostics;
#endif

using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using UnityEngine;

using EvdaFen.IO;
using EvdaFen.Threading;
using LanteFen.Models;
using LanteFen.Models.DB;
using Cirrious.CrossCore;



public class DatabaseVerifier : MonoBehaviour {

	private UserModel userModel;


	private int ToLoad;
	private bool Started;

	public class AsyncLoaderStructure {
		public AssetBundleCreateRequest ABCR = null;
		public AssetBundleRequest ABR = null;
		public UnityEngine.Object AssetObject = null;
		public int Count = 0;
		public string PrefabName = string.Empty;
	}
	
	private Dictionary<string, AsyncLoaderStructure> LoaderDict = new Dictionary<string, AsyncLoaderStructure>();

	private Stopwatch sw = new Stopwatch();
		
		// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if((LoaderDict != null) && (LoaderDict.Count > 0) && (Started == true)) {

			int CNT = 0;
			foreach(KeyValuePair<string,AsyncLoaderStructure> kvp in LoaderDict) {
				if((kvp.Value != null) && (kvp.Value.ABCR != null)) {
					if(kvp.Value.ABCR.isDone == true) {
						if((kvp.Value.ABR != null) && (kvp.Value.ABR.isDone == true)) {
							if(kvp.Value.AssetObject == null) {
								kvp.Value.AssetObject = kvp.Value.ABR.asset;

								//Instantiate for as many times as we need
								for(int i = 0; i < kvp.Value.Count; i++) {
									GameObject g = (GameObject)(Instantiate(kvp.Value.AssetObject));
									g.transform.position = new Vector3(17.0f, 0.0f, 3.0f);    
								}
							} 
							CNT++; 
							if(CNT == ToLoad) {
								sw.Stop();
								UnityEngine.Debug.Log("All done loaded!!!:" + sw.ElapsedMilliseconds);
								Started = false;
							}
						} else if(kvp.Value.ABR == null) {
							kvp.Value.ABR = kvp.Value.ABCR.assetBundle.LoadAsync(kvp.Value.PrefabName,typeof(GameObject));
						}
					}
				}
			}
		}
	}

    [ContextMenu("Test")]
	void Test() {
		userModel = Mvx.Resolve<UserModel>();
		
		if (userModel != null)
		{
			UnityEngine.Debug.Log("Got it");
			Test_Orders();
		}
	}

	[ContextMenu("Verify Asset bundle locations")]
	void VerifyAssetBundleLocation() {
		UnityEngine.Debug.Log("Checking structure paths:");
		userModel = Mvx.Resolve<UserModel>();
		if (userModel != null)
		{
			UnityEngine.Debug.Log("Got it");
			List<StructureRating> srl = userModel.StructureRatingList.ToList<StructureRating>();
			UnityEngine.Debug.Log("Count:" + srl.Count);
			UnityEngine.Debug.Log("Current path:" + Directory.GetCurrentDirectory());
			for(int i = 0; i < srl.Count; i++) {
				StructureRating sr = srl[i];
				if(File.Exists("Assets/"+sr.ResourcePath+".prefab")== false) {
					UnityEngine.Debug.LogError("Asset bundle prefab problem:"+sr.ResourcePath);
				}
			}
			
			UnityEngine.Debug.Log("Checking downloading priority");
			List<LevelBundleMapping> lbml = userModel.LevelBundleMappingList.ToList<LevelBundleMapping>();
			for(int i = 0; i < srl.Count; i++) {
				StructureRating sr = srl[i];
				string []spath = sr.ResourcePath.Split('/');
				string bundle = spath[2];
				
				//Looks like the correct thing to do is find all structures and figure the user level at which a bundle is needed
				var level = lbml.Where(x => x.StructureBundleName == bundle).FirstOrDefault();
				
				
				if(level != null) {
					if(level.UserLevel > sr.UnlockLevel && sr.UnlockLevel > 0) {
						UnityEngine.Debug.LogError("Bundle mapping unsync!!!");
						UnityEngine.Debug.LogError(level.UserLevel+":"+sr.UnlockLevel+":"+sr.ResourcePath);
					}
				} else {
					if(bundle == "Structure") {
						continue;
					}
					UnityEngine.Debug.LogError("No mapping defined for:"+bundle+":"+sr.ResourcePath);
				}
			}
		}
	}

	[ContextMenu("Verify Asset bundles")]
	public void VerifyAssetBundles() {
		string ssaPath = StoragePath.Instance.GetStreamingAssetsPath();
		UnityEngine.Debug.LogError("SA path:"+ssaPath);
		
		string[] files = Directory.GetFiles(ssaPath, "*.assetbundle");
		UnityEngine.Debug.LogError("Found:" + files.Length);
		for (int k = 0; k < files.Length; ++k) {

			if(files[k].Contains("SweetPotatoCrop") == false) {
				continue;
			}
				
			string filename = FileRequestManager.FilePath(files[k]);
			UnityEngine.Debug.Log("Filepath:"+filename);
			var fileRequest=new FileRequest();
			fileRequest.Load(files[k]);
			AssetBundle b =  AssetBundle.CreateFromMemoryImmediate(fileRequest.Data);

			if (b == null) {
				UnityEngine.Debug.Log("Load failed:"+files[k]);
			} else {
				UnityEngine.Object[] objs = b.LoadAll();
				if(objs == null) {
					UnityEngine.Debug.LogError("No objects");
				} else {
					UnityEngine.Debug.LogError("Object count:" + objs.Length);
					for(int j = 0; j < 1; j++) {
						GameObject go = Instantiate(objs[j]) as GameObject;
					}
				}
			}
		}
	}
	        
	public void Test_Orders() {
		System.Random random = new System.Random();
		UnityEngine.Debug.Log("Executing Test orders");
		var orders = userModel.TimeLimitOrdersNounList;
		foreach(var order in orders) {
			var f = userModel.GetCharacter(order.Npc);
			if(f == null) {
				UnityEngine.Debug.Log("We have a problem!!!");
			} else {
				UnityEngine.Debug.Log("Adj1:"+order.Adjective1);
				UnityEngine.Debug.Log("Adj2:"+order.Adjective2);
				UnityEngine.Debug.Log("Adj3:"+order.Adjective3);
				UnityEngine.Debug.Log("Adj4:"+order.Adjective4);
			}
		}
		LevelConfig lc = userModel.GetLevelConfig(userModel.UserData.UserLevel);
				
		for(int i = 1; i <= 60; i++) {
			for(int j = 0; j < 1000; j++) {
				var levelord = userModel.GetTimeLimitOrdersNounRandomByLevel(i);
				if(userModel.GetCharacter(levelord.Npc) == null) {
					UnityEngine.Debug.Log("We have a problem!!!");
				}
			}
		}

		foreach(var order in orders) {
			for(int j = 0; j < 1000; j++) {
				string adj = userModel.GetTimeLimitOrderAdjective(order, random.Next(0,3));
			}
		}
				
		var itemList = userModel.ItemList.ToList();
		foreach(var item in itemList) {
			for(int i = 0; i < 50; i++) {
				string nnn = userModel.GetItemNoun(item, random.Next(0,3));
			}
		}
		UnityEngine.Debug.Log("Done testing random");
		
	}

	[ContextMenu("Test Preload assets")]
	public void PreloadAssets() {
		userModel = Mvx.Resolve<UserModel>();

		sw.Reset();
		sw.Start();
		Started = true;
		ToLoad = 0;
		if (userModel != null) {
			if(LoaderDict.Count > 0) {
				foreach(AsyncLoaderStructure a in LoaderDict.Values) {
					if(a.ABCR != null) {
						a.ABCR.assetBundle.Unload(true);
					}
				}
				LoaderDict.Clear();
			}
			ObservableCollection<UserStructure> userLocatedStructure = userModel.UserStructureList;
			
			int val = 0;
			int freq = 0;
			foreach(var uStruct in userLocatedStructure) {
				Structure s = userModel.GetStructure(uStruct.StructureId);
				StructureRating sr = userModel.GetStructureRating(s.StructureId, 1);
				
				string prefabname = sr.ResourcePath.Substring(sr.ResourcePath.LastIndexOf('/') + 1);
				string fn = "Structure."+prefabname+".ggl.assetbundle";
				
				if(LoaderDict.ContainsKey(fn) == true) {
					LoaderDict[fn].Count++;
				}  else {
					AsyncLoaderStructure als = new AsyncLoaderStructure();
					als.Count++;
					freq++;
					LoaderDict.Add(fn, als);
					if(FileRequestManager.FileExists(fn) ==  true) {
						ThreadService.StartThread(String.Empty, delegate
                        {
	                        string prefabName = prefabname;
	                        string filename = fn;
	                        FileRequest fr = new FileRequest();
	                        fr.Load(filename);

	                        UIThreadDispatcher.Instance.EnqueueOnMainThread(delegate
	                                                                        {
		                                                                        AssetBundleCreateRequest abcr = AssetBundle.CreateFromMemory(fr.Data);
		                                                                        LoaderDict[filename].ABCR = abcr;
		                                                                        LoaderDict[filename].PrefabName = prefabName;
	                                                                        });
                        }, WorkItemPriority.Lowest);
					} else {
						UnityEngine.Debug.LogError("Can't find it!!!");
					}
				} 
				
				val++;
			}
				
			// We need to load them all so we can see the first instance
			ObservableCollection<LockedUserStructure> lockedUserLocatedStructure = userModel.LockedUserStructureList;
			foreach(var luStruct in lockedUserLocatedStructure) {
				Structure s = userModel.GetStructure(luStruct.StructureId);
				StructureRating sr = userModel.GetStructureRating(s.StructureId, 1);
				
				string prefabname = sr.ResourcePath.Substring(sr.ResourcePath.LastIndexOf('/') + 1);
				string fn = "Structure."+prefabname+".ggl.assetbundle";

				if(LoaderDict.ContainsKey(fn) == true) {
					LoaderDict[fn].Count++;
				} else {
					freq++;
					AsyncLoaderStructure als = new AsyncLoaderStructure();
					als.Count++;
					LoaderDict.Add(fn, als);
					if(FileRequestManager.FileExists(fn) ==  true) {
						ThreadService.StartThread(String.Empty, delegate
                        {
	                        string prefabName = prefabname;
	                        string filename = fn;
	                        FileRequest fr = new FileRequest();
	                        fr.Load(filename);

	                        UIThreadDispatcher.Instance.EnqueueOnMainThread(delegate
	                                                                        {
		                                                                        AssetBundleCreateRequest abcr = AssetBundle.CreateFromMemory(fr.Data);
		                                                                        LoaderDict[filename].ABCR = abcr;
		                                                                        LoaderDict[filename].PrefabName = prefabName;
	                                                                        });
                        }, WorkItemPriority.Lowest);
					} else {
						UnityEngine.Debug.LogError("Can't find it!!!");
					}
				} 
				val++;

			}
			UnityEngine.Debug.Log("Count = "+val+":Unique = "+freq);
			ToLoad = freq;
		}
	}

	[ContextMenu("Test Quest")]
	public void TestQuest() {
		userModel = Mvx.Resolve<UserModel>();
		UnityEngine.Debug.Log("Test all quest");
		List<Quest> ql = userModel.QuestList.ToList();
		UnityEngine.Debug.Log("Found:"+ql.Count+" Quests");
		for(int i = 0; i < ql.Count; i++) {
			List<QuestItemRequirement> qirl = userModel.GetQuestItemRequirementByQuestId(ql[i].QuestId).ToList();
			if(qirl.Count > 0) {
				for(int j = 0; j < qirl.Count; j++) {
					QuestItemReward qir = userModel.GetQuestItemRewardByItemId(qirl[j].ItemId);
					if(qir == null) {
						UnityEngine.Debug.Log("problem");
					} else {
						Quest q = userModel.GetQuest(qir.QuestId);
						if(q == null) {
							UnityEngine.Debug.Log("Quest problem");
						}
					}
				}
			}
		}
	}

}
