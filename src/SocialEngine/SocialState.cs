/*
 * Screen state for the social feature. StartState wires the panel and buttons, then asks
 * GameSocialManager for the player's info. Each reply picks which content prefab to show: create
 * account, help, best or searched communities, create community, a community view or the inbox.
 * SetContent keeps exactly one content instance under connector.content. The shared CommonMethods
 * toggles the input blocker around server calls, and every success or error handler releases it,
 * directly or through a follow-up request. Closing sets the animator's Hide trigger, and entering
 * the Hidden state runs the caller's onClose.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using Common.Managers.States;
using Common.Managers.States.UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UniRx.Triggers;

namespace SocialEngine
{
	internal class SocialStateParameter : StartParameter
	{
		public Action onClose;
	}
	
	public class SocialState : HomeDesignState<SocialStateConnector>
	{
		/// <summary>
		/// Prefabs indexed by the integer value of SocialStateContent, so their order must follow
		/// that enum.
		/// </summary>
		public Content[] contents;
		
		public SocialPopupLeftCommunity leftCommunityPrefab;
		private SocialPopupLeftCommunity leftCommunityInstance;
		
		private SocialStateParameter socialParameter;
		
		private GameSocialManager social;
		private TranslationsManager translations;
		
		private CommonMethods commonMethods;
		
		private Content content;
		
		protected override bool hideUiOnPause => false;
		
		private bool isHiding;


		public override void StartState(StartParameter startParameter)
		{
			base.StartState(startParameter);
			this.socialParameter = startParameter as SocialStateParameter;

			social = Manager.Get<GameSocialManager>();
			translations = Manager.Get<TranslationsManager>();

			// block and unblock show and hide the connector's input blocker. The same object is
			// handed to the panel and to every content parameter.
			commonMethods = new CommonMethods
			{
				block = () => connector.blockInput.SetActive(true),
				unblock = () => connector.blockInput.SetActive(false),
				isInternetUnreachable = IsInternetUnreachable
			};

			connector.panel.Init(social, commonMethods, OnCommunityButtonClicked, OnInboxButtonClicked, ClosePopup);
			connector.panel.gameObject.SetActive(false);
			connector.closeButton.AddClickListener(Hide);
			connector.outsideAreaButton.AddClickListener(OnClose);
			connector.helpButton.AddClickListener(OnHelpButtonClicked);

			social.GetMyInfo(commonMethods.block, OnGetPlayerData, OnErrorGetPlayerData);
			connector.animator.SetTrigger("Show");
			isHiding = false;
			// Watches the animator's state entries so that reaching Hidden can finish closing.
			connector.gameObject.AddStateMachineObserableEnter(state =>
			{
				AnimatorBehavior(state.StateInfo);
			});
		}

		/// <summary>
		/// The isHiding flag makes repeated close requests set the Hide trigger only once;
		/// StartState resets it.
		/// </summary>
		private void Hide()
		{
			if (!isHiding)
			{
				connector.animator.SetTrigger("Hide");
				isHiding = true;
			}
		}
		
		private void AnimatorBehavior(AnimatorStateInfo info)
		{
			if (info.IsName("Hidden"))
			{
				socialParameter.onClose();
			}
		}
		
		private bool IsInternetUnreachable()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				string text = Manager.Get<TranslationsManager>().GetText("connection.error.shop",
					"Something went wrong! Check your Internet connection and restart the game.");

				Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
				return true;
			}
		
			return false;
		}

		public override void UpdateState()
		{
			base.UpdateState();
			
			UpdateEnergyTimers();
		}

		/// <summary>
		/// Drops the cached social data so a later visit fetches it again.
		/// </summary>
		public override void FinishState()
		{
			base.FinishState();
			
			social.ClearData();
		}

		/// <summary>
		/// Closes the topmost layer only, checking the left-community popup first, then a popup
		/// pushed by the content, then one pushed by the panel. Unlike OnClose, it never hides the
		/// state itself.
		/// </summary>
		private void ClosePopup()
		{
			if (leftCommunityInstance != null)
			{
				leftCommunityInstance.Hide();
				return;
			}
			if (content.hasPushedPopup)
			{
				content.ClosePopup();
				return;
			}

			if (connector.panel.hasPushedPopup)
			{
				connector.panel.ClosePopup();
			}
		}
		
		/// <summary>
		/// Same order as ClosePopup, but when no popup is open a tap outside hides the whole
		/// screen.
		/// </summary>
		private void OnClose()
		{
			if (leftCommunityInstance != null)
			{
				leftCommunityInstance.Hide();
				return;
			}

			if (content.hasPushedPopup)
			{
				content.ClosePopup();
				return;
			}

			if (connector.panel.hasPushedPopup)
			{
				connector.panel.ClosePopup();
				return;
			}

			Hide();
		}

		/// <summary>
		/// Destroys the previous content, including anything parented under it, before creating the
		/// new one. The parameter's commonMethods is always replaced with this state's instance.
		/// </summary>
		private void SetContent(bool enablePanel, SocialStateContent socialStateContent, SocialContentParameter parameter)
		{
			parameter.commonMethods = commonMethods;
			
			connector.panel.gameObject.SetActive(enablePanel);

			if (content != null)
			{
				Destroy(content.gameObject);
			}

			content = Instantiate(GetContent(socialStateContent), connector.content);
			content.Init(social, translations, parameter);

			connector.panel.SetContent(content);
		}

		/// <summary>
		/// With social active, a player who already has a community loads it; otherwise communities
		/// are listed for the system language. With social inactive, the help content appears with
		/// the panel hidden.
		/// </summary>
		private void OnGetPlayerData(PlayerData playerData)
		{
			social.playerData = playerData;
			commonMethods.unblock();
			connector.panel.SetPlayer(social.playerData.name, social.playerData.avatar);

			if (social.IsSocialActive())
			{
				if (playerData.community.IsNOTNullOrEmpty())
				{
					social.GetCommunity(playerData.community, commonMethods.block, OnGetCommunity, OnErrorGetCommunity);
				}
				else
				{
					social.GetCommunitiesToJoin(Application.systemLanguage.ToString(), commonMethods.block, OnGetCommunitiesToJoin,
						OnErrorGetCommunitiesToJoin);
				}
			}
			else
			{
				SetContent(false, SocialStateContent.Help, new HelpParameter
				{
					commonMethods = commonMethods,
					onSearchedCommunities = OnSearchedCommunities
				});
			}
		}

		private void OnSearchedCommunities(Community[] communities, int page, string searchPattern)
		{
			SetContent(true, SocialStateContent.SearchCommunities, new SearchCommunitiesParameter
			{
				page = page,
				searchPattern = searchPattern,
				communities = communities,
				commonMethods = commonMethods,
				onCommunityJoined = OnCommunityJoined
			});
		}
		
		/// <summary>
		/// The stats reason joins reason and index with a dot; for example, "search" and 3 give
		/// "search.3". The community name is stored locally before the join message is posted and
		/// the community is loaded.
		/// </summary>
		private void OnCommunityJoined(Community community, string reason, int index)
		{
			Singleton<SocialStatSender>.Get.OnClanJoin(community.name, community.avatar, $"{reason}.{index}");
			
			social.playerData.community = community.name;
			
			string message = translations.GetText("social.new.designer.message", "A new designer here!");

			social.PostToChat(community.name, message, "join", community.avatar, (() => { }));

			social.GetCommunity(community.name, commonMethods.block, OnGetCommunity, OnErrorGetCommunity);
		}

		private void OnGetCommunity(CommunityData communityData)
		{
			commonMethods.unblock();
			social.communityData = communityData;
			SetContent(true, SocialStateContent.CommunityView, new CommunityViewParameter
			{
				commonMethods = commonMethods,
				player = social.playerData,
				communityName = social.playerData.community,
				data = communityData,
				onLeaveCommunity = OnLeaveCommunity
			});
		}

		/// <summary>
		/// The name is captured before it is cleared so the popup can still show it. The popup is
		/// created only after the new list content exists, because it is parented under that
		/// content and replacing the content would destroy it.
		/// </summary>
		private void OnLeaveCommunity()
		{
			string communityName = social.playerData.community;
			Singleton<SocialStatSender>.Get.OnClanLeave(communityName, social.communityData.avatar, "leave");
			
			social.playerData.community = "";
			social.GetCommunitiesToJoin(Application.systemLanguage.ToString(), commonMethods.block, c =>
			{
				OnGetCommunitiesToJoin(c);
				ShowLeftCommunityPopup(communityName);
			}, OnErrorGetCommunitiesToJoin);
		}
		
		private void ShowLeftCommunityPopup(string communityName)
		{
			leftCommunityInstance = Instantiate(leftCommunityPrefab, content.transform);
			leftCommunityInstance.Init(new LeftCommunityParameter
			{
				communityName = communityName
			});
		}

		private void OnErrorGetCommunity(string error)
		{
			commonMethods.unblock();
			Debug.LogError(error);
		}

		/// <summary>
		/// Any failure to fetch player info sends the player to account creation.
		/// </summary>
		private void OnErrorGetPlayerData(string error)
		{
			commonMethods.unblock();

			SetContent(false, SocialStateContent.CreateAccount, new CreateAccountParameter
			{
				commonMethods = commonMethods,
				onCreateAccount = OnCreateAccount
			});
		}

		/// <summary>
		/// Reports a first-time profile change at price 0. The welcome inbox message is written
		/// once per device, guarded by a PlayerPrefs key.
		/// </summary>
		private void OnCreateAccount(PlayerData playerData, bool wasRandomUsed)
		{
			Singleton<SocialStatSender>.Get.OnProfileChange(playerData.name, playerData.avatar, wasRandomUsed, true, 0);
			social.playerData = playerData;

			if (!PlayerPrefs.HasKey("first.energy.received"))
			{
				social.WriteToInbox(translations.GetText("social.first.message.sender", "Harvey"));
				PlayerPrefs.SetInt("first.energy.received", 1);
			}
			connector.panel.SetPlayer(playerData.name, playerData.avatar);

			if (social.IsSocialActive())
			{
				social.GetCommunitiesToJoin(Application.systemLanguage.ToString(), commonMethods.block, OnGetCommunitiesToJoin,
					OnErrorGetCommunitiesToJoin);
			}
			else
			{
				SetContent(false, SocialStateContent.Help, new HelpParameter
				{
					commonMethods = commonMethods,
					onSearchedCommunities = OnSearchedCommunities
				});
			}
		}

		private void OnGetCommunitiesToJoin(Community[] communities)
		{
			commonMethods.unblock();
			SetContent(true, SocialStateContent.BestCommunities, new BestCommunitiesParameter
			{
				commonMethods = commonMethods,
				communities = communities,
				onCommunityJoined = OnCommunityJoined,
				onSearchedCommunities = OnSearchedCommunities,
				onCreateCommunityClicked = OnCreateCommunityButton
			});
		}
		
		private void OnCreateCommunityButton()
		{
			SetContent(true, SocialStateContent.CreateCommunity, new CreateCommunityParameter
			{
				commonMethods = commonMethods,
				onCommunityCreated = OnCommunityCreated,
				onErrorCommunityCreated = OnErrorCommunityCreated
			});
		}

		private void OnErrorGetCommunitiesToJoin(string error)
		{
			commonMethods.unblock();
			Debug.LogError(error);
		}

		private void OnHelpButtonClicked()
		{
			Manager.Get<StateMachineManager>().PushState<SocialHelp>(null);
		}

		private void OnCommunityButtonClicked()
		{
			if (social.playerData.community.IsNOTNullOrEmpty())
			{
				social.GetCommunity(social.playerData.community, commonMethods.block, OnGetCommunity, OnErrorGetCommunity);
				return;
			}

			social.GetCommunitiesToJoin(Application.systemLanguage.ToString(), commonMethods.block, OnGetCommunitiesToJoin,
				OnErrorGetCommunitiesToJoin);
		}

		/// <summary>
		/// Replaces playerData with a new object that keeps avatar and name and sets the new
		/// community. It reports both creation and a join with reason "create", then loads the
		/// community, whose handlers release the blocker.
		/// </summary>
		private void OnCommunityCreated(Community community)
		{
			social.playerData = new PlayerData
			{
				avatar = social.playerData.avatar,
				name = social.playerData.name,
				community = community.name
			};
			
			Singleton<SocialStatSender>.Get.OnClanCreated(community.name, community.avatar);
			Singleton<SocialStatSender>.Get.OnClanJoin(community.name, community.avatar, "create");

			social.GetCommunity(community.name, commonMethods.block, OnGetCommunity, OnErrorGetCommunity);
		}

		/// <summary>
		/// Only HTTP 406 gets a message (name already taken); any other error just releases the
		/// blocker.
		/// </summary>
		private void OnErrorCommunityCreated(UnityWebRequest error)
		{
			commonMethods.unblock();
			if (error.responseCode == 406)
			{
				string text = translations.GetText("social.community.exists", "Community with given name already exists");
				Manager.Get<OverlayManager>().ShowTextOverlayContent(text, () => { });
			}
		}

		private void OnInboxButtonClicked()
		{
			social.GetInbox(commonMethods.block, OnGetInbox, OnErrorGetInbox);
		}

		private void OnGetInbox(List<Message> messages)
		{
			SetContent(true, SocialStateContent.Inbox, new InboxParameter
			{
				commonMethods = commonMethods,
				messages = messages
			});

			commonMethods.unblock();
		}

		private void OnErrorGetInbox(string error)
		{
			Debug.LogError(error);
			commonMethods.unblock();
		}

		private Content GetContent(SocialStateContent content)
		{
			return contents[(int) content];
		}

		/// <summary>
		/// Unity's overloaded equality makes this == null true once the object is destroyed, so a
		/// late call does nothing. Infinite energy hides both the max and timer indicators;
		/// otherwise exactly one of max or timer is shown.
		/// </summary>
		public void UpdateEnergyTimers()
		{
			if (this == null)
				return;

			bool isEnergyMax = Manager.Get<EnergyManager>().isEnergyMax();

			if (Manager.Get<EnergyManager>().IsEnergyInfinite())
			{
				connector.energyInfinite.SetActive(true);
				connector.energyMax.SetActive(false);
				connector.energyTimer.SetActive(false);
			}
			else
			{
				connector.energyInfinite.SetActive(false);
				connector.energyMax.SetActive(isEnergyMax);
				connector.energyTimer.SetActive(!isEnergyMax);
			}
		}
	}
}
