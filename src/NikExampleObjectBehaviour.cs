/*
 * Draws an IMGUI test panel that exercises the platform: each frame it shows readiness and one
 * achievement's state, and it offers buttons to unlock that achievement and to write, read and
 * delete a save file.
 */
using UnityEngine;

public class NikExampleObjectBehaviour : MonoBehaviour
{
	private const string kTestApiName = "ACH_APINAMEHERE";
	private const string kTestFileName = "savedata.txt";
	private const string kTestFileContents = "Test contents of a test cross-platform text file";
	
	private void ExampleUnlockTestAchievement()
	{
		NikBehaviour.Platform.SetAchievement(kTestApiName);
	}
	
	private void ExampleWriteSaveFile()
	{
		NikBehaviour.Platform.WriteFileString(kTestFileName, kTestFileContents);
	}
	
	private void ExampleReadSaveFile()
	{
		// Null also covers an uninitialized platform or a file that is not valid UTF-8, not only a
		// missing file.
		string str = NikBehaviour.Platform.ReadFileString(kTestFileName);
		if (str == null)
		{
			Debug.Log("File does not exist!");
			return;
		}
		Debug.Log("File contents: " + str);
	}
	
	private void ExampleDeleteSaveFile()
	{
		NikBehaviour.Platform.DeleteFile(kTestFileName);
	}
	
	private void OnGUI()
	{
		GUILayout.BeginVertical();
		
		GUILayout.Label(
			"Is platform ready? " + NikBehaviour.IsPlatformReady
		);
		
		if (GUILayout.Button("Unlock Test Achievement"))
		{
			ExampleUnlockTestAchievement();
		}
		
		// Shows Unknown until the platform has initialized and retrieved stats.
		GUILayout.Label(
			"Test Achievement State: " +
			NikBehaviour.Platform.GetAchievement(kTestApiName)
		);
		
		if (GUILayout.Button("Write Test Cross-platform File"))
		{
			ExampleWriteSaveFile();
		}
		
		if (GUILayout.Button("Read Test Cross-platform File"))
		{
			ExampleReadSaveFile();
		}
		
		if (GUILayout.Button("Delete Test Cross-platform File"))
		{
			ExampleDeleteSaveFile();
		}
		
		GUILayout.EndVertical();
	}
}
