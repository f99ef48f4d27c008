/*
 * Provides an in-game command console: commands are registered by name in a list, typed into a GUI
 * text field, and run after the GUI pass. HandleDebugGUI only draws and raises a flag when Enter
 * is pressed in the field. LateUpdate then trims history and output, consumes the flag and passes
 * the trimmed input to Eval. Eval looks up the first word and appends the callback's lines to the
 * output.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//for consoleview
public class DevConsole : DevMonoBehaviour {

	private const string INPUTTEXT = "CommandInputArea";

	/// <summary>
	/// Set in the GUI pass and consumed in LateUpdate, so each Enter press runs the input once,
	/// after drawing.
	/// </summary>
	private bool runCommand = false;

	private Vector2 mScroll = Vector2.zero;

	//=====[input]=====
	private string commandInput = string.Empty;
	public int maxHistory = 3;

	private List<string> history = new List<string>();
	//=====[output]=====
	public int maxOutput = 100;
	private List<GUIContent> output = new List<GUIContent>();
	/// <summary>
	/// Registered commands; names are stored trimmed and lowercased so they can match Eval's
	/// lowercased first word.
	/// </summary>
	private List<EachCommand> magicBook = new List<EachCommand>();
	//-----[init]-----//
	public override void OnEnable(){
		base.OnEnable();

		this.useGUILayout = false;
		// Clearing first lets PreloadCommand re-add help and clear on every enable without
		// duplicate warnings, but any command added elsewhere is dropped as well.
		magicBook.Clear();
		PreloadCommand();
	}

	public override void OnDisable(){
		base.OnDisable();

		ClearOutput();
	}
	//-----[update]-----//
	public override void HandleDebugGUI(){
		base.HandleDebugGUI();

		// Naming the field here lets the focus check below limit Enter handling to this field.
		GUI.SetNextControlName(INPUTTEXT);
		commandInput = GUILayout.TextField(commandInput);
		// just show content
		mScroll = GUILayout.BeginScrollView(mScroll);
		// Drawn from last to first, so the newest line appears at the top.
		for(int i=output.Count-1;i>=0;i--){
			GUILayout.Label(output[i],GUILayout.ExpandWidth(false));
		}
		GUILayout.EndScrollView();
		if(GUI.GetNameOfFocusedControl() == INPUTTEXT){
			if(Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return){
				runCommand = true;
			}
		}
	}
	//-----[postprocess]-----//
	public void LateUpdate(){
		//backhistory
		if(history.Count > maxHistory){
			// Drops the oldest entries from the front: with 5 entries and maxHistory 3, items 0
			// and 1 are removed.
			history.RemoveRange(0,history.Count-maxHistory);
		}
		if(output.Count > maxOutput){
			output.RemoveRange(0,output.Count-maxOutput);
		}
		if(!runCommand){
			return;
		}
		//-----[commandinput]-----//
		runCommand = false;
		CommandInputed(commandInput.Trim());
		commandInput = string.Empty;
	}
	private void CommandInputed(string _cmd){
		//null input command
		//eval
		if(_cmd.Length>0){
			//backup it , back history
			history.Add(_cmd);
			// The input is echoed before evaluation; a command returning null adds nothing after
			// it.
			output.Add(new GUIContent("> "+_cmd));
			//evaluation~
			List<GUIContent> evalResult = Eval(_cmd);
			if(evalResult!=null){
				output.AddRange(evalResult);
			}
		}
	}
	//eval
	private List<GUIContent> Eval(string _cmd){
		string firstWord = _cmd.Split(' ')[0].ToLower();
		// With no arguments, as in "help", args holds one empty string rather than being an empty
		// array.
		string[] args = _cmd.Substring(firstWord.Length).Trim().Split(' ');
		EachCommand _cmdAction = magicBook.Find((EachCommand _obj)=>{
			return _obj.name.Equals(firstWord);
		});
		if(_cmdAction==null){
			List<GUIContent> _ret = new List<GUIContent>();
			_ret.Add(new GUIContent("Undefined Command, please type \"help\" for more information."));
			return _ret;
		}
		return _cmdAction.callback(args);
	}
	//-----[interface]----//
	//addcommand
	public bool AddCommand(string _name,string _description,TheCommand _callback){
		//checkifsameexists
		if(magicBook.Exists((EachCommand _obj)=>{
			// Compares the name exactly as passed, while stored names are trimmed and lowercased.
			return _obj.name==_name;
		})){
			Debug.LogWarning("DevConsole : command ["+_name+"] already existed.");
			return false;
		}
		//genenew
		EachCommand _obj = new EachCommand(_name,_description,_callback);
		//notifyerrorwhenfail
		if(_obj==null){
			Debug.LogWarning("DevConsole : command["+_name+"] create fail.");
			return false;
		}
		//add
		magicBook.Add(_obj);
		return true;
	}
	//removecommand
	public bool DelCommand(string _name){
		//checkifsameexists
		if(magicBook.Exists((EachCommand _obj)=>{
			return _obj.name==_name;
		})){
			//findandkill
			magicBook.RemoveAll((EachCommand _obj)=>{
				return _obj.name==_name;
			});
			return true;
		}
		//notifycommandnotfind
		return false;
	}
	//-----[bridgetolocalfunctions]----//
	//commandlist
	private void PreloadCommand(){
		AddCommand("help","list all command registe.",ListCommand);

		AddCommand("clear","clear console result.",ClearOutput);
	}
	//showusetip
	private List<GUIContent> ListCommand(string[] _args){
		//echoview
		List<GUIContent> rettext = new List<GUIContent>();
		//top
		rettext.Add(new GUIContent("==========================="));
		for(int i=0;i<magicBook.Count;i++){
			rettext.Add(new GUIContent("["+magicBook[i].name+"] = "+magicBook[i].description));
		}
		//buttom
		rettext.Add(new GUIContent("==========================="));
		return rettext;
	}
	/// <summary>
	/// Replaces both lists, so the "&gt; clear" echo added just before Eval is gone too; returning
	/// null makes CommandInputed add nothing.
	/// </summary>
	private List<GUIContent> ClearOutput(string[] _args=null){
		history = new List<string>();
		output = new List<GUIContent>();
		return null;
	}
}
//eachcommand
[System.Serializable]
public class EachCommand {
	//commandname
	public string name = null;
	//description
	public string description = null;
	//callback
	public TheCommand callback = null;
	/// <summary>
	/// Calls Trim on _name, so a null name throws.
	/// </summary>
	public EachCommand(string _name,string _description,TheCommand _callback){
		//copy
		name = _name.Trim().ToLower();
		description = _description;
		callback = _callback;
	}
}
