/*
 * Inspector-assigned references to prefabs, medal and font materials and a font, grouped on one
 * component.
 */
using UnityEngine;

public class Prefabs : MonoBehaviour
{
	public Connector connector;
	public Spark spark;
	public DebugMarker debugMarker;

	public Transform partExplode;

	public CameraControl cameraControl;
	public GUIManager guiManager;
	public Database database;
	public Builder builder;
	public Robot robot;

	public Medal medalGold;
	public Medal medalSilver;
	public Medal medalBronze;

	public Material materialMedalBronze;
	public Material materialMedalSilver;
	public Material materialMedalGold;
	public Material materialMedalNone;
	public Material materialMedalDisabled;
	public Material materialFontDisabled;
	public Material materialFontEnabled;
	public Font fontOrbitron;

}
