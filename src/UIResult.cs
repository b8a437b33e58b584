/*
 * Runs the result screen after a play. Start reads the run's distance and happy points once into
 * caches and picks the bonus or no-bonus layout from the selected character's point bonus. It also
 * records whether the distance beats the saved best, saves the run, unlocks achievements and sends
 * the ranking score when a user name exists. Update then counts both numbers up from zero over
 * three seconds. OnFinishCountUp reveals the bonus total and the new-record banner for the current
 * language.
 */
using System;
using UnityEngine;

public class UIResult : UIRetryMenuBase
{
	[Serializable]
	private class _WithBonus
	{
		public UILabel GetHappyPoint;
		public UISprite Character;
		public UILabel CharacterBonus;
		public UILabel TotalHappyPoint;
	}
	[Serializable]
	private class _NoneBonus
	{
		public UILabel GetHappyPoint;
	}

	/// <summary>
	/// Seconds the count-up takes. Update divides elapsed time by this value, so after 1.5 seconds
	/// a distance of 2000 shows as 1000.
	/// </summary>
	private const float COUNT_UP_TIME = 3.0f;

	/// <summary>
	/// home position to result position
	/// </summary>
	public TweenPosition tweener;

	[SerializeField] private _WithBonus m_WithBonus;
	[SerializeField] private GameObject m_WithBonusObject;
	[SerializeField] private _NoneBonus m_NoneBonus;
	[SerializeField] private GameObject m_NoneBonusObject;

	[SerializeField] private UILabel m_Distance;
	[SerializeField] private UISprite m_NewRecord;
	[SerializeField] private UISprite m_NewRecord_en;
	
	[SerializeField] private UILabel m_EarthRegeneration;
	[SerializeField] private UILabel m_EarthRegenerationDiff;
	[SerializeField] private UILabel m_EarthRegenerationTitle;

	[SerializeField] private UILabel m_RetryButtonLabel;
	[SerializeField] private UILabel m_ToLobbyButtonLabel;
	
	private bool m_HasBonus;
	private float m_TotalDeltaTime;
	private float m_PrevPercent;
	private bool m_HasHitAMark;
	/// <summary>
	/// -1 means not read yet. The Fetch methods fill these on first use, so every later read on
	/// this screen sees the same values.
	/// </summary>
	private int m_CacheScoreDistance = -1;
	private int m_CacheScorePoint = -1;

	public void Start()
	{
		tweener = GetComponent<TweenPosition>();

		App.Sound.StopAll();
		App.Sound.PlaySE("RESULT");

		m_TotalDeltaTime = 0;
		m_PrevPercent = 0;

		// Also reset here, so each Start reads fresh values from the game controller.
		m_CacheScoreDistance = -1;
		m_CacheScorePoint = -1;

		// キャラクター特典が無い場合
		if (GetMyCharacterModel().PointBonus == 1.0f) {

			// A bonus of exactly 1.0 means the character adds nothing, so only the plain point
			// label is used.
			m_HasBonus = false;
			m_NoneBonusObject.SetActive(true);
			m_WithBonusObject.SetActive(false);

		}
		// ある場合のUI調整
		else {

			m_HasBonus = true;
			m_NoneBonusObject.SetActive(false);
			m_WithBonusObject.SetActive(true);
			UIAtlas.Sprite newSprite = m_WithBonus.Character.atlas.GetSprite(GetMyCharacterModel().SpriteName);
			// Sizes the character sprite to 18 percent of its atlas size, e.g. a 200 by 300 sprite
			// becomes 36 by 54.
			m_WithBonus.Character.transform.localScale = new Vector3(newSprite.outer.width * 0.18f, newSprite.outer.height * 0.18f, 1f);
			m_WithBonus.Character.spriteName = GetMyCharacterModel().SpriteName;
			// Shows the bonus as a percentage above the base: a bonus of 1.25 shows 25.
			m_WithBonus.CharacterBonus.text = ((GetMyCharacterModel().PointBonus * 100.0f) - 100.0f).ToString("f0");
			// The total is the points times the bonus, rounded down: 400 points at 1.25 give 500.
			// The label stays hidden until the count-up ends.
			m_WithBonus.TotalHappyPoint.text = Mathf.FloorToInt((float)FetchScorePoint() * GetMyCharacterModel().PointBonus).ToString("f0");
			m_WithBonus.TotalHappyPoint.gameObject.SetActive(false);

		}

		// 最高記録を更新したかどうか
		if (FetchScoreDistance() > CustomSaveData.save_field.highestDistance) {
			// The new-record flag must be decided here, before UpdateSaveData raises
			// highestDistance to this distance. After that point the comparison could not be true.
			m_HasHitAMark = true;
		}
		else {
			m_HasHitAMark = false;
		}

		m_NewRecord.gameObject.SetActive(false);
		m_NewRecord_en.gameObject.SetActive(false);

		// Read before saving and unlocking, so the difference shown below is the change across
		// this result's updates.
		float oldEarthRegenerationRate = GameController.instance.GetEarthRegenerationRateAtFloat();

		UpdateSaveData();
		Native.TrackPageView("/S/" + FetchScoreDistance());
		UnlockAchievements();

		if(!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName)){
			App.GameControl.SendMessage("OnRequestCreateRankingSendData");
			// The score is sent only when CurrentRankingPoint, read after the message above, is
			// not the error value. The ranking screen is then flagged to fetch scores again.
			if(SaveData.SystemSaveData.CurrentRankingPoint != RankingController.ERROR_SCORE) {
				App.Ranking.sendData();
				App.UI.Ranking.IsNecessaryFetchScore = true;
			}
		}

		// UI更新
		float newEarthRegenerationRate = GameController.instance.GetEarthRegenerationRateAtFloat();
		m_EarthRegeneration.text = newEarthRegenerationRate.ToString("f2");
		m_EarthRegenerationDiff.text = "+ " + (newEarthRegenerationRate - oldEarthRegenerationRate).ToString("f2");
		ModifyUIByLanguage();
	}

	/// <summary>
	/// ダサいかもしれないが、ロジック内で一箇所にまとめることでメンテナンス性を向上させる
	/// </summary>
	private void ModifyUIByLanguage()
	{
		if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN) {
			m_EarthRegenerationTitle.gameObject.transform.localPosition = new Vector3(-120,0,0);
			var common_scale = new Vector3(30,30,1);
			m_RetryButtonLabel.transform.localScale = common_scale;
			m_ToLobbyButtonLabel.transform.localScale = common_scale;
		}
	}

	// Update is called once per frame
	private void Update()
	{
		// Counting stops once the value is exactly 1.0, which the clamp below sets.
		// OnFinishCountUp therefore runs once, and the labels stop changing after the final frame.
		if (m_PrevPercent != 1.0f) {
			m_TotalDeltaTime += Time.deltaTime;
			m_PrevPercent = m_TotalDeltaTime / COUNT_UP_TIME;

			if (m_PrevPercent >= 1.0f) {
				m_PrevPercent = 1.0f;
				OnFinishCountUp();
			}

			// 距離
			m_Distance.text = Mathf.Lerp(0, FetchScoreDistance(), m_PrevPercent).ToString("f0");

			// ポイント
			if (m_HasBonus) {
				m_WithBonus.GetHappyPoint.text = Mathf.Lerp(0, FetchScorePoint(), m_PrevPercent).ToString("f0");
			}
			else {
				m_NoneBonus.GetHappyPoint.text = Mathf.Lerp(0, FetchScorePoint(), m_PrevPercent).ToString("f0");
			}
		}
	}

	/// <summary>
	/// カウントアップ完了
	/// </summary>
	private void OnFinishCountUp()
	{
		if (m_HasBonus) {
			// 合計値を表示

			m_WithBonus.TotalHappyPoint.gameObject.SetActive(true);
			// Stopping before playing restarts the animation from its beginning.
			m_WithBonus.TotalHappyPoint.gameObject.GetComponent<Animation>().Stop();
			m_WithBonus.TotalHappyPoint.gameObject.GetComponent<Animation>().Play();
		}

		if (m_HasHitAMark) {
			// Only one banner is shown: the non-Japanese one for any other language, the Japanese
			// one otherwise.
			if(ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN){
				// 文字を表示
				m_NewRecord_en.gameObject.SetActive(true);
				m_NewRecord_en.gameObject.GetComponent<Animation>().Stop();
				m_NewRecord_en.gameObject.GetComponent<Animation>().Play();
			}else{
				// 文字を表示
				m_NewRecord.gameObject.SetActive(true);
				m_NewRecord.gameObject.GetComponent<Animation>().Stop();
				m_NewRecord.gameObject.GetComponent<Animation>().Play();
			}
		}
	}

	/// <summary>
	/// プレイ結果の保存
	/// </summary>
	private void UpdateSaveData()
	{
		// PlayCount goes up before UnlockAchievements reads it, so the first result already
		// reaches the one-play achievement.
		SaveData.SystemSaveData.PlayCount++;
		SaveData.Save();


		// Saved points include the character bonus, rounded down the same way as the displayed
		// total.
		CustomSaveData.save_field.myHappyPoint += (int)((float)FetchScorePoint() * GetMyCharacterModel().PointBonus);
		CustomSaveData.save_field.totalDistance += FetchScoreDistance();
		if (FetchScoreDistance() > CustomSaveData.save_field.highestDistance) {
			CustomSaveData.save_field.highestDistance = FetchScoreDistance();
		}
		CustomSaveData.Save();
	}

	private void UnlockAchievements()
	{
		// Each threshold is checked separately, so one run unlocks every level it reaches. A
		// distance of 2200 unlocks the 1000, 1500 and 2000 distance achievements.
		if (FetchScoreDistance() >= 1000)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_DISTANCE_1000",100f);
		}
		if (FetchScoreDistance() >= 1500)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_DISTANCE_1500",100f);
		}
		if (FetchScoreDistance() >= 2000)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_DISTANCE_2000",100f);
		}
		if (FetchScoreDistance() >= 2500)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_DISTANCE_2500",100f);
		}
		if (FetchScoreDistance() >= 3000)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_DISTANCE_3000",100f);
		}

		if (SaveData.SystemSaveData.PlayCount >= 1)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_PLAY_1",100f);
		}
		if (SaveData.SystemSaveData.PlayCount >= 100)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_PLAY_100",100f);
		}

		// The same checks as above, made against the regeneration rate after this result has been
		// saved.
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 10.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_10",100f);
		}
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 30.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_30",100f);
		}
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 50.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_50",100f);
		}
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 70.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_70",100f);
		}
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 90.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_90",100f);
		}
		if (GameController.instance.GetEarthRegenerationRateAtFloat() >= 100.0f)
		{
			GooglePlayGameService.GetInstance().UnlockAchievement("ACHIEVEMENT_ID_REGENERATION_100",100f);
		}
	}

	/// <summary>
	/// 生成した距離を取得する
	/// </summary>
	/// <returns></returns>
	private int FetchScoreDistance()
	{
		if (m_CacheScoreDistance == -1) {
			// The distance is truncated when cached, e.g. 1234.9 becomes 1234.
			m_CacheScoreDistance = (int)GameController.instance.GetPlayerDistance();
		}

		return m_CacheScoreDistance;
	}

	/// <summary>
	/// 取得した幸せポイントを取得する
	/// </summary>
	/// <returns></returns>
	private int FetchScorePoint()
	{
		if (m_CacheScorePoint == -1) {
			m_CacheScorePoint = GameController.instance.GetPlayerHappyPoint();
		}

		return m_CacheScorePoint;
	}

	/// <summary>
	/// 選択しているキャラクターのモデルを返す
	/// </summary>
	/// <returns></returns>
	private CharacterModel GetMyCharacterModel()
	{
		// Indexes the controller's character list by the saved character id.
		return GameController.instance.CharacterModels[CustomSaveData.save_field.myCharacterID];
	}
}
