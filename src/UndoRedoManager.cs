using System;
using System.Collections.Generic;

/// <summary>
/// The map editor's undo history: each edit pushes how to undo it, with the data it needs and a
/// name.
/// </summary>
public class UndoRedoManager
{
	private class Entry
	{
		public string Name;
		public Action Undo;
	}

	private static UndoRedoManager _instance;

	private readonly Stack<Entry> _undoStack = new Stack<Entry>();

	public static UndoRedoManager Instance
	{
		get { return _instance ?? (_instance = new UndoRedoManager()); }
	}

	public void Push<T>(Action<T> undo, T data, string name)
	{
		_undoStack.Push(new Entry { Name = name, Undo = () => undo(data) });
	}
}
