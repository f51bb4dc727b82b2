/*
 * Runs the gift scene. On Start it picks a locked train to unlock, or grants 1000 coins if none is
 * found, then sets up the camera and shows the open button after two seconds. openGift plays the
 * opening animation and, about a second later, turns on a flash. Behind the flash it reveals
 * either the unlocked train or the coin pile and switches the music. It finally changes scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftSceneControl : MonoBehaviour
{

	[SerializeField] TrainsController trainsController;

	[SerializeField] Animator gift;
	[SerializeField] Pop openButton;
	[SerializeField] Fade flash;
	[SerializeField] AudioSource giftOpenSound;
	[SerializeField] TrainSkin[] wagons;
	[SerializeField] GameObject train;
	[SerializeField] Text trainName;
	[SerializeField] GameObject coins;
	[SerializeField] GameObject countLabel;
	[SerializeField] GameObject coinsWagon;
	[SerializeField] NumberLabel coinsLabel;
	[SerializeField] GiftSceneBackground background;
	[SerializeField] AudioSource drums;
	[SerializeField] AudioSource winMusic;
	[SerializeField] ChangeScene changeScene;

	TrainInfo newTrain;

	// Use this for initialization
	void Start ()
	{
		Dispatch.after (this, 2, () => {
			openButton.gameObject.SetActive (true);
		});

		Camera.main.GetComponent<CameraHandler>().closeness = 8.0f;
		Camera.main.GetComponent<CameraHandler>().setOverrideShadowDistance (5.0f);

		Data data = Data.data();
		// The label is read before changeCoins runs, so it shows the old balance; getCoins later
		// animates it to the new one, e.g. 500 to 1500.
		coinsLabel.setValue (data.loadCoins ());

		// Preferences.unlockTrain is passed in and then cleared, so it applies to this one visit.
		newTrain = trainsController.randomLockedTrain(Preferences.unlockTrain);
		Preferences.unlockTrain = null;

		// The reward is stored on Start, before the gift is opened: either the train is unlocked
		// and set as the skin, or 1000 coins are added.
		if (newTrain != null)
		{
			newTrain.setUnlocked();
			Preferences.skin = newTrain.index;
		}
		else {
			data.changeCoins(1000);
		}
	}

	public void openGift ()
	{
		gift.Play ("Gift open");
		giftOpenSound.Play ();

		Dispatch.after (this, 1, () => {
			flash.gameObject.SetActive (true);
		});

		// Runs 0.05 seconds after the flash is activated and swaps the gift for the reward.
		Dispatch.after (this, 1.05f, () => {
			
			if (newTrain == null)
			{
				getCoins ();
			}
			else {
				unlockTrain ();
			}

			this.background.setExclamation ();
			this.gift.gameObject.SetActive (false);
			// The duration is shortened before the inverse perform, so the flash fades out in 0.1
			// seconds.
			this.flash.duration = 0.1f;
			this.flash.perform (0, true);
			this.drums.gameObject.SetActive (false);
			this.winMusic.Play ();
		});
	}

	void unlockTrain ()
	{
		Data.data ().steam.setAchievementForTrainUnlock (newTrain.id);

		train.SetActive (true);
		trainName.text = newTrain.title;
		trainName.gameObject.SetActive (true);

		// Each wagon's animator is frozen and then started 0.1 seconds after the previous one,
		// e.g. the third at 0.2 s; each start plays this object's AudioSource 0.6 s later.
		float delay = 0;

		foreach (TrainSkin wagon in wagons)
		{
			wagon.setSkin (newTrain.index);

			Animator anim = wagon.GetComponent<Animator> ();
			anim.speed = 0;

			Dispatch.after (this, delay, () => {
				anim.speed = 1;

				Dispatch.after (this, 0.6f, () => {
					this.GetComponent<AudioSource> ().Play ();
				});
			});

			delay += 0.1f;
		}

		wagons [0].playHonk ();

		// The train's ConstantForce is enabled at 3 seconds, and the depot scene loads at 6.
		Dispatch.after (this, 3, () => {
			train.GetComponent<ConstantForce> ().enabled = true;
		});

		Dispatch.after (this, 6, () => {
			
			changeScene.goToDepot (true);
		});
	}

	void getCoins ()
	{
		coins.SetActive (true);
		countLabel.SetActive (true);

		coinsLabel.setValueAnimated (Data.data().loadCoins(), 1);

		Dispatch.after (this, 5, () => {
			// Clearing FreezePositionZ lets the wagon move along z once its force is enabled.
			this.coinsWagon.GetComponent<Rigidbody> ().constraints &= ~RigidbodyConstraints.FreezePositionZ;
			this.coinsWagon.GetComponent<ConstantForce> ().enabled = true;
		});

		// The level select loads 8 seconds after the coins appear.
		Dispatch.after (this, 8, () => {
			this.changeScene.goToLevelSelect(true);
		});
	}
}
