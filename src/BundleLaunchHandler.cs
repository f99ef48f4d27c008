#if !UNITY_EDITOR

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using Cirrious.CrossCore;
using UnityEngine;

using EvdaFen;
using EvdaFen.WebService;
using EvdaFen.Net.Datamodel;
using EvdaFen.Net.Protocol;
using EvdaFen.Threading;
using EvdaFen.IO;
using EvdaFen.Loader;
using EvdaFen.Diagnostics;

using LanteFen;
using LanteFen.Services;

public class BundleLaunchHandler : MonoBehaviour,
                                   IBundleUpdateServiceLaunchingHandler,
                                   IParallelBundleUpdateServiceLaunchingHandler
{
    public LanteFenAppDelegate Delegate;

    public ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }
    public bool OnEnterGame;
	public bool OnSetupComplete;
	
    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // force the ParallelBundleUpdateServiceThreadManager's MonoBehaviour to be created on the
        // main thread because we need it to kick off coroutines on the main thread.
        ParallelBundleUpdateServiceThreadManager.Instantiate();
        
        ((IParallelBundleUpdateServiceLaunchingHandler)this).Init();
        ParallelBundleUpdateService.StatisticsCollector.LogEvent += delegate(string eventName, Dictionary<string, object> param)
        {
            var statisticsCollector = Mvx.Resolve<StatisticsCollector>();
            statisticsCollector.LogEvent(eventName, param, true /* timeStamp */);
        };
        
        ParallelBundleUpdateService.SetupAsync();
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // don't do anything
    }

    #region IBundleUpdateServiceLaunchingHandler
    /// <summary>
    /// Initializer our handler
    /// </summary>
    void IParallelBundleUpdateServiceLaunchingHandler.Init()
    {
        EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Init");

        string ssssServiceObjectName = @"Elvoria_Domain_Model_Mgr_UpdateService";
        var pOptions = new CheckForUpdateSettings {
            Platform = GetCurrentPlatform(),
            TextureQuality = (QualityManager.uiAtlasScale == UIAtlasScale.Hd ? BundleUpdateService.TextureQuality._3x : BundleUpdateService.TextureQuality._2x),
            ImageQuality = BundleUpdateService.ImageQuality._2x,
            VersionHash = LoaderDebugSettings.CurrentSettings.BundleVersion.ToString().ToLower(),
            IgnoreMinorVersion = true
        };
        string globalGroup = null;
        ((IParallelBundleUpdateServiceLaunchingHandler)this).ApplySettings(ssssServiceObjectName, pOptions, globalGroup, false);
    }
	
	void IBundleUpdateServiceLaunchingHandler.OnSetupStart()
	{
		UnityEngine.Debug.Log("Setup Start");

        Delegate.StartUI();
	}
    
    void IBundleUpdateServiceLaunchingHandler.OnSetupFailure()
    {
    }
    
    /// <summary>
    /// Success with execution of setup required are not up to date
    /// </summary>
    void IBundleUpdateServiceLaunchingHandler.OnSetupComplete()
    {
		UnityEngine.Debug.LogError("Setup complete");
    	OnSetupComplete = true;

		ThreadService.StartThread(String.Empty, delegate
		                         	{
		                            Stopwatch sw = new Stopwatch();
		                            
		            				sw.Reset();
		            				sw.Start();
									string dlcPath = StoragePath.Instance.SecureDocumentPath;
									DirectoryInfo dlcdi = new DirectoryInfo(dlcPath);
									FileInfo []fil = dlcdi.GetFiles("*", SearchOption.AllDirectories);
									float total = 0.0f;
									for(int i = 0; i < fil.Length; i++) {
										total += fil[i].Length;
									}
									total /= (float)(1024*1024);
		            				sw.Stop();
			            			UnityEngine.Debug.Log("MB:"+total+":"+sw.ElapsedMilliseconds);
		                        }, WorkItemPriority.Lowest);
        // Now that everything is unzipped start the checkforupdate request
        ParallelBundleUpdateService.TryCheckForUpdate();
    }
    
    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateStart()
    {
    }
    
    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateFailure()
    {
    }
	
    void IBundleUpdateServiceLaunchingHandler.OnCheckForUpdateComplete()
    {
		UnityEngine.Debug.LogError("Check for update complete");
		string sss = StackTraceUtility.ExtractStackTrace();
		StackTraceUtility s = new StackTraceUtility(); 
		UnityEngine.Debug.Log(sss);
    }
    #endregion

    #region IParallelBundleUpdateServiceLaunchingHandler
    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadStart()
    {
    }
    
    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadFailure()
    {
    }
    
    void IParallelBundleUpdateServiceLaunchingHandler.OnInitialDownloadComplete()
    {
		UnityEngine.Debug.Log("Initial Download Complete");
		string sss = StackTraceUtility.ExtractStackTrace();
		StackTraceUtility s = new StackTraceUtility(); 
		UnityEngine.Debug.Log(sss);
    }
    
    void IParallelBundleUpdateServiceLaunchingHandler.OnNotEnoughContentToProceedAndNoInternetConnection()
    {
        StartCoroutine(ShowNoConnection());
    }

    /// <summary>
    /// The start screen's view model shows the no-connection panel and retries from there, once
    /// the start view that loads it is up.
    /// </summary>
    IEnumerator ShowNoConnection()
    {
        StartView startView;
        while ((startView = FindObjectOfType<StartView>()) == null)
        {
            yield return null;
        }
        ((IParallelBundleUpdateServiceLaunchingHandler)startView.ViewModel).OnNotEnoughContentToProceedAndNoInternetConnection();
    }
	
	void IParallelBundleUpdateServiceLaunchingHandler.OnEnterGame() {
		IStatisticsService statistics;
            if (Mvx.TryResolve<IStatisticsService>(out statistics))
            {
              statistics.LogTutorialComplete(-5, "OnEnterGame");
            }
			UnityEngine.Debug.Log("OnEnterGame");
			string sss = StackTraceUtility.ExtractStackTrace();
			UnityEngine.Debug.Log(sss);
        OnEnterGame = true;
		Mvx.RegisterSingleton<IParallelBundleUpdateService>(ParallelBundleUpdateService);
	}
	#endregion

    #region Helper Methods
    private static EvdaFen.BuildPlatform.Platform GetCurrentPlatform() 
    {
        EvdaFen.BuildPlatform.Platform currentPlatform = EvdaFen.BuildPlatform.GetCurrentPlatform(true);
        if (currentPlatform == EvdaFen.BuildPlatform.Platform.amz) 
        {
            currentPlatform = EvdaFen.BuildPlatform.Platform.ggl;
        }
        return currentPlatform;
    }
    #endregion //Helper Methods
	
	public void Work() {
		// Create a new DataModel
  		GeneralBundleUpdateServiceWebService pDataModel = new GeneralBundleUpdateServiceWebService("Elvoria_Domain_Model_Mgr_UpdateService", GeneralBundleUpdateServiceWebService.RequestMethods.DomainModel);

		int count = 0;
		for(int i = 0; i < 1000; i++) {
			// Build the DataModelRequest with an onSuccess() handler...
			DataModelRequest pJsonModelRequest = pDataModel.ActionLatestVersion("1.68", "ggl", "hd", "2x", null, "stable", true,
					(JsonResponse jsonResponse, DataModelRequest jsonModelRequest) => {
						UnityEngine.Debug.Log("Came back:"+count);
						count++; 
					});
        
  			pJsonModelRequest.Commit();
		}
	}

	[ContextMenu("Test check for update")]
    public void CheckForUpdateTest() {
		System.Threading.Thread t = new System.Threading.Thread(Work);
		t.Start();
	}
	
}
#endif
