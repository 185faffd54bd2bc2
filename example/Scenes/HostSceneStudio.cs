using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static HostSceneTimeAttack;

// What the game scene holds for the Studio (built in that mode only): the studio with its curtains and HUD buttons
// (menu, curtains, clear, photo, record, stop), the recorder, and the studio gallery that shows, titles and saves
// a photo of the show (sharing needs a Twitter account, which can't be had).
public static class HostSceneStudio
{
    public static void Build()
    {
        if (PlayerPrefs.GetInt("PuppetFever-mode", 0) != (int)GameModes.STUDIO)
        {
            return;
        }
        scr_studio studio = new GameObject("Studio").AddComponent<scr_studio>();
        scr_recorder recorder = studio.gameObject.AddComponent<scr_recorder>();
        studio.curtains = new Animator[] { new GameObject("CurtainLeft").AddComponent<Animator>(), new GameObject("CurtainRight").AddComponent<Animator>() };
        studio.inventoryButtons = Object.FindObjectsOfType<scr_buttonGroup>();

        studio.btnMenu = Button("StudioMenu", -0.6f, -0.4f, 0.8f);
        scr_button curtains = Button("Curtains", -0.3f, -0.4f, 0.8f);
        scr_button clear = Button("StudioClear", 0f, -0.4f, 0.8f);
        scr_button photo = Button("Photo", 0.3f, -0.4f, 0.8f);
        scr_button record = Button("Record", 0.6f, -0.4f, 0.8f);
        scr_button stop = Button("StopRecording", 0.9f, -0.4f, 0.8f);
        curtains.pressedEvent.AddListener(studio.ToggleCurtains);
        clear.pressedEvent.AddListener(studio.ClearPuppets);
        photo.pressedEvent.AddListener(studio.TakeScreenshot);
        record.pressedEvent.AddListener(recorder.StartRecording);
        stop.pressedEvent.AddListener(recorder.FinishedRecordingScene);
        stop.pressedEvent.AddListener(recorder.DebugLogScenes);
        studio.hudButtons = new scr_button[] { studio.btnMenu, curtains, clear, photo, record, stop };

        Object.FindObjectOfType<scr_multiplayer>().curtainButton = curtains;

        // The gallery: the photo in front of the puppet master and outside, its title, its buttons and notifications.
        scr_studioGallery gallery = new GameObject("StudioGallery").AddComponent<scr_studioGallery>();
        Transform g = gallery.transform;
        studio.studioGallery = gallery;
        gallery.photo = Child(g, "StudioPhoto").AddComponent<scr_polaroidPhoto>();
        gallery.outsidePhoto = Child(g, "StudioPhotoOutside").AddComponent<scr_polaroidPhoto>();
        gallery.canvasText = Child(g, "PhotoTitle").AddComponent<Text>();
        gallery.outsideText = Child(g, "PhotoTitleOutside").AddComponent<Text>();
        gallery.buttonEdit = Button("PhotoEdit", -0.45f, -0.6f, 0.9f, g);
        gallery.buttonSave = Button("PhotoSave", -0.15f, -0.6f, 0.9f, g);
        gallery.buttonShare = Button("PhotoShare", 0.15f, -0.6f, 0.9f, g);
        gallery.buttonBack = Button("PhotoBack", 0.45f, -0.6f, 0.9f, g);
        gallery.notificationImageSaved = Notification(g, "ImageSaved");
        gallery.notificationImageFailed = Notification(g, "ImageFailed");
    }

    // A button the right controller can point at, in a holder that shows and hides it.
    static scr_button Button(string name, float x, float y, float z, Transform parent = null)
    {
        GameObject holder = Child(parent, name + "Holder");
        holder.transform.position = new Vector3(x, y, z);
        GameObject go = Child(holder.transform, name);
        go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.05f);
        scr_button button = go.AddComponent<scr_button>();
        button.pressedEvent = new UnityEvent();
        return button;
    }

    static scr_tweenCanvasElement Notification(Transform parent, string name)
    {
        GameObject go = Child(parent, name);
        go.SetActive(false);
        return go.AddComponent<scr_tweenCanvasElement>();
    }
}
