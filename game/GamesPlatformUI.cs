/*
 * Builds an immediate-mode Unity debug panel that drives the GamesPlatform singleton with fixed
 * sample values. Start asks for an application session, and OnGUI draws nothing until hasSession
 * is true. The left column holds store, currency, tracking and purchase requests. The right column
 * holds user login buttons, plus per-user data and balance calls that appear only while
 * hasUserSession is true. Each request is asynchronous and ends in a callback that logs its
 * result. Many callbacks also log the singleton's lastViolations count rather than receiving
 * violations as an argument.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class GamesPlatformUI : MonoBehaviour
{
	/// <summary>
	/// GUILayout.BeginScrollView returns the updated position each frame, so storing it here is
	/// what keeps each column's scroll offset between OnGUI calls.
	/// </summary>
	private Vector2 _scrollPosition;
	private Vector2 _scrollPosition2;

	/// <summary>
	/// The same token is passed to the Facebook user, Facebook login and auth-mode requests.
	/// </summary>
	private string _facebookAccessToken;

	/// <summary>
	/// Start runs once before the first OnGUI; because session creation completes later, the
	/// hasSession check in OnGUI keeps the panel hidden until the callback side has a session.
	/// </summary>
	void Start()
	{
		// Create application session on app start
		GamesPlatform.instance.createSession(0, 0, (bool didGetSession) =>
		{
			Debug.Log("Session created: " + didGetSession);
		});
	}

	void OnGUI()
	{
		GUILayout.Space(50); // For ios statue bar

		// Returning before any Begin call keeps the layout groups balanced; nothing has been
		// opened yet at this point.
		if (!GamesPlatform.instance.hasSession)
		{ return; }

		// The column is 300 px wide and 200 px shorter than the screen, so on a 1080 px tall
		// screen it is 880 px tall.
		_scrollPosition = GUILayout.BeginScrollView(_scrollPosition, GUILayout.Height(Screen.height - 200), GUILayout.Width(300));

		// GUILayout.Button returns true only on the frame the click lands, so each click starts
		// one request rather than one per repaint.
		if (GUILayout.Button("End Session"))
		{
			GamesPlatform.instance.endSession(() =>
			{
				Debug.Log("Session ended");
			});
		}

		if (GUILayout.Button("Get Store Tree"))
		{
			// Each category is logged and then its items; a null list skips logging entirely, but
			// category.items is iterated without a null check.
			GamesPlatform.instance.getStoreTree(GamesPlatform.RootCategoryType.Custom, (List<GamesPlatform.CategoryDCv1> categoryList) =>
			{
				if (categoryList != null)
				{
					foreach (GamesPlatform.CategoryDCv1 category in categoryList)
					{
						Debug.Log(category);

						foreach (GamesPlatform.ItemDCv1 item in category.items)
						{
							Debug.Log(item);
						}
					}
				}
			});
		}

		if (GUILayout.Button("Get Category Tree"))
		{
			GamesPlatform.instance.getCategoryTree(125, (GamesPlatform.CategoryDCv1 category) =>
			{
				if (category != null)
				{
					Debug.Log(category);

					foreach (GamesPlatform.ItemDCv1 item in category.items)
					{
						Debug.Log(item);
					}
				}
			});
		}

		if (GUILayout.Button("Get Item Details"))
		{
			GamesPlatform.instance.getItemDetails(901, true, (GamesPlatform.ItemDCv1 item) =>
			{
				if (item != null)
				{
					Debug.Log(item);
				}
			});
		}

		if (GUILayout.Button("Get Currencies"))
		{
			GamesPlatform.instance.getCurrencies((List<GamesPlatform.CurrencyDCv1> currencies) =>
			{
				if (currencies != null)
				{
					foreach (GamesPlatform.CurrencyDCv1 currency in currencies)
					{
						Debug.Log(currency);
					}
				}
			});
		}

		if (GUILayout.Button("Get Currency Adjustments"))
		{
			GamesPlatform.instance.getCurrencyAdjustments((List<GamesPlatform.CurrencyAdjustmentDCv1> adjustments) =>
			{
				if (adjustments != null)
				{
					foreach (GamesPlatform.CurrencyAdjustmentDCv1 adjustment in adjustments)
					{
						Debug.Log(adjustment);
					}
				}
			});
		}

		if (GUILayout.Button("Redeem Currency Adjustments"))
		{
			// Passes the current local time, not UTC, unlike the balance update further down.
			GamesPlatform.instance.redeemCurrencyAdjustments(DateTime.Now, () =>
			{
				Debug.Log("Done redeeming currency adjustments");
			});
		}

		GUILayout.Space(10);

		if (GUILayout.Button("Track Store View"))
		{
			// The second argument is deliberately null here; only the root category type is
			// supplied.
			GamesPlatform.instance.trackStoreView(GamesPlatform.RootCategoryType.InAppPurchase, null, () =>
			{
				Debug.Log("Done tracking store view");
			});
		}

		if (GUILayout.Button("Track Category Detail View"))
		{
			// Manually input category with id and custom category caching is enabled
			GamesPlatform.instance.trackCategoryDetailView(125, () =>
			{
				Debug.Log("Done tracking category detail view");
			});
		}

		if (GUILayout.Button("Track Category Click"))
		{
			// Manually input category with id and custom category caching is enabled
			GamesPlatform.instance.trackCategoryClick(123, () =>
			{
				Debug.Log("Done tracking category click");
			});
		}

		if (GUILayout.Button("Track Item Views"))
		{
			// Item views are tracked as one batch of ids, whereas clicks below take a single id.
			long[] ids = { 123, 321, 543 };
			GamesPlatform.instance.trackItemView(ids, () =>
			{
				Debug.Log("Done tracking items views");
			});
		}

		if (GUILayout.Button("Track Item Clicks"))
		{
			GamesPlatform.instance.trackItemClick(321, () =>
			{
				Debug.Log("Done tracking items clicks");
			});
		}

		if (GUILayout.Button("Track IAP Purchase Error"))
		{
			// Manually input item with id and custom item caching is enabled
			GamesPlatform.instance.trackInAppPurchaseItemPurchaseError(
				45987, "com.some.itemId",
				"TRANSACTION_ID", DateTime.Now, 3, 222,
				() =>
					{
						Debug.Log("Done tracking IAP purchase error");
					}
				);
		}

		if (GUILayout.Button("Track Android IAP Purchase Error"))
		{
			// Manually input item with id and custom item caching is enabled
			GamesPlatform.instance.trackInAppPurchaseItemAndroidPurchaseError(
				45987, "com.some.itemId", "com.package.name",
				"order_id", DateTime.Now, 3, 222,
				() =>
				{
					Debug.Log("Done tracking Android IAP purchase error");
				}
			);
		}

		if (GUILayout.Button("Validate Item for Purchase"))
		{
			// The currency entry (id 19, value 50) is added to itemPurchase.currencies right after
			// construction. This relies on the constructor creating that list; otherwise Add would
			// throw NullReferenceException.
			GamesPlatform.ItemPurchaseCurrencyDCv1 itemPurchaseCurrency = new GamesPlatform.ItemPurchaseCurrencyDCv1();
			itemPurchaseCurrency.id = 19; // Premium currency id
			itemPurchaseCurrency.value = 50;

			// Manually input item with id and custom item caching is enabled
			GamesPlatform.CustomItemValidationDCv1 itemPurchase = new GamesPlatform.CustomItemValidationDCv1();
			itemPurchase.itemId = 901;
			itemPurchase.quantity = 1;
			itemPurchase.currencies.Add(itemPurchaseCurrency);

			GamesPlatform.instance.validateItemForPurchase(itemPurchase, () =>
			{
				// The violation count comes from the singleton's lastViolations when the callback
				// runs, not from a callback argument.
				Debug.Log("Item validated for purchase with violoation count: " + GamesPlatform.instance.lastViolations.Count);
			});
		}

		if (GUILayout.Button("Track Item Purchase"))
		{
			// The payload shape matches the validation request above, but it uses the purchase
			// type and calls trackItemPurchase.
			GamesPlatform.ItemPurchaseCurrencyDCv1 itemPurchaseCurrency = new GamesPlatform.ItemPurchaseCurrencyDCv1();
			itemPurchaseCurrency.id = 19; // Premium currency id
			itemPurchaseCurrency.value = 50;

			// Manually input item with id and custom item caching is enabled
			GamesPlatform.CustomItemPurchaseDCv1 itemPurchase = new GamesPlatform.CustomItemPurchaseDCv1();
			itemPurchase.itemId = 901;
			itemPurchase.quantity = 1;
			itemPurchase.currencies.Add(itemPurchaseCurrency);
				
			GamesPlatform.instance.trackItemPurchase(itemPurchase, () =>
			{
				Debug.Log("Item track purchase with violoation count: " + GamesPlatform.instance.lastViolations.Count);
			});
		}

		if (GUILayout.Button("Get iTunes Product Ids"))
		{
			GamesPlatform.instance.getITunesProductIds((ArrayList ids) =>
			{
				foreach (object id in ids)
				{
					Debug.Log(id);
				}
			});
		}

		// Every path that reaches BeginScrollView above also reaches this call, because the
		// buttons only start asynchronous requests and never return early.
		GUILayout.EndScrollView();

		// Right column
		GUILayout.BeginArea(new Rect(Screen.width - 300, 50, 300, Screen.height - 200));

		// The enclosing area starts at x = Screen.width - 300, so on a 1920 px wide screen it
		// spans x 1620 to 1920, starting 50 px down.
		_scrollPosition2 = GUILayout.BeginScrollView(_scrollPosition2, GUILayout.Height(Screen.height - 200), GUILayout.Width(300));

		GUILayout.Space(10);

		// The call order sets the vertical order of the three sections inside the right column.
		hmacUserGUI();

		GUILayout.Space(10);

		facebookUserGUI();

		GUILayout.Space(10);

		commonUserGUI();

		GUILayout.EndScrollView();

		GUILayout.EndArea();
	}

	/// <summary>
	/// Chains two requests. It first creates an HMAC app user, then logs in with that user's
	/// appUserId and HMACPrivateKey. The login is skipped when creation yields null.
	/// </summary>
	private void hmacUserGUI()
	{
		if (GUILayout.Button("Get HMAC App User"))
		{
			GamesPlatform.instance.getHmacAppUser((GamesPlatform.CreateAppUserHMACResultDCv1 user) =>
			{
				if (user == null) { return; }

				GamesPlatform.instance.getHmacAppUserLogin(user.appUser.appUserId, user.HMACPrivateKey, (GamesPlatform.LoginResultsDCv1 result) =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
					Debug.Log("result: " + result);
				});
			});
		}
	}

	/// <summary>
	/// Both buttons are independent and use the same stored token; neither depends on the other
	/// having run first.
	/// </summary>
	private void facebookUserGUI()
	{
		if (GUILayout.Button("Get Facebook App User"))
		{
			GamesPlatform.instance.getFacebookAppUser(_facebookAccessToken, (GamesPlatform.CreateAppUserFacebookResultDCv1 user) =>
			{
				Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
				Debug.Log("user: " + user);
			});
		}
		if (GUILayout.Button("Get Facebook App User Login"))
		{
			GamesPlatform.instance.getFacebookAppUserLogin(_facebookAccessToken, (GamesPlatform.LoginResultsDCv1 result) =>
			{
				Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
				Debug.Log("result: " + result);
			});
		}
	}

	/// <summary>
	/// These buttons are drawn only while hasUserSession is true, so they show up on a repaint
	/// after a successful login and vanish after logout.
	/// </summary>
	private void commonUserGUI()
	{
		if (GamesPlatform.instance.hasUserSession)
		{
			if (GUILayout.Button("Get App User Logout"))
			{
				GamesPlatform.instance.getAppUserLogout(() =>
				{
					Debug.Log("app user logged out");
				});
			}

			if (GUILayout.Button("Put App User Data"))
			{
				GamesPlatform.instance.putAppUserData("some data here", () =>
				{
					Debug.Log("app user data put");
				});
			}

			if (GUILayout.Button("Get App User Data"))
			{
				GamesPlatform.instance.getAppUserData((string data) =>
				{
					Debug.Log("got app user data: " + data);
				});
			}

			if (GUILayout.Button("Put Facebook Auth Mode"))
			{
				GamesPlatform.instance.putFaceBookAuthenticationMode(_facebookAccessToken, (string appUserId) =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
					Debug.Log("put facebook auth mode. appUserId: " + appUserId);
				});
			}

			if (GUILayout.Button("Track App User Level"))
			{
				GamesPlatform.instance.trackAppUserLevel(123, "some_level", () =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
					Debug.Log("tracked app user level");
				});
			}

			if (GUILayout.Button("Put App User Balance"))
			{
				// The sample request reports a decimal balance of 12.50 stamped with the current
				// UTC time. It carries one balance change of 1.23 for currency 321. The change is
				// appended to balanceChangeList, which must already exist after construction.
				GamesPlatform.AppUserBalanceUpdateRequestDCv1 balanceRequest = new GamesPlatform.AppUserBalanceUpdateRequestDCv1();
				balanceRequest.reportedBalance = 12.50m;
				balanceRequest.updatedTimeUTC = DateTime.UtcNow;
				balanceRequest.userId = 3;

				GamesPlatform.BalanceChangeDCv1 balanceChange = new GamesPlatform.BalanceChangeDCv1();
				balanceChange.amount = 1.23m;
				balanceChange.appUserId = 123;
				balanceChange.currencyId = 321;
				balanceChange.description = "Some balance change";
				balanceRequest.balanceChangeList.Add(balanceChange);

				GamesPlatform.instance.putAppUserBalance(balanceRequest, () =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);
					Debug.Log("put app user balance");
				});
			}

			if (GUILayout.Button("Get App User Balance"))
			{
				// The callback logs violations before the null check, so the count is still
				// reported when no result comes back.
				GamesPlatform.instance.getAppUserBalance((GamesPlatform.GetAppUserBalanceResultDCv1 result) =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);

					if (result != null)
					{
						Debug.Log("get app user balance: " + result.appUserBalance);
					}
				});
			}

			if (GUILayout.Button("Get App User Balance Changes"))
			{
				// Only the size of the returned list is logged, not the individual changes.
				GamesPlatform.instance.getAppUserBalanceChanges(0, (List<GamesPlatform.BalanceChangeDCv1> result) =>
				{
					Debug.Log("violations: " + GamesPlatform.instance.lastViolations.Count);

					if (result != null)
					{
						Debug.Log("get app user balance changes: " + result.Count);
					}
				});
			}
		}
	}
}
