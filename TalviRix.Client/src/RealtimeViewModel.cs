/*
 * Conducts the element view models of the current template so they are all active at once, and
 * reacts to aggregated messages while it is active. A template change closes the old elements and
 * builds new ones from the stored element models. Replacing an element swaps it in place in both
 * the view model list and the template's list. Reordering layers rewrites the template's element
 * list from the view model order and upserts it through the data accessor. A JPEG thumbnail of the
 * view is written before a template switch and on deactivation. A websocket event from the HTTP
 * accessor switches a named member of multi-camera elements to the big stream.
 */
using Autofac;
using Caliburn.Micro;
using ELab.Widgets;
using TalviRix.Client.Accessors;
using TalviRix.Client.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using TalviRix.Client.Views;
using MeldaVex.DapperFramework.Entity;
using SunTaiLibrary;

namespace TalviRix.Client
{
	public class RealtimeViewModel : Conductor<MaterialViewModel>.Collection.AllActive
		, IHandle<ChangeTemplateMsg>, IHandle<ReplaceMaterialMsg>
		, IHandle<ReplaceHotspotSectionTextMsg>, IHandle<IsEditingChangedMsg>
		, IHandle<MultiCameraMaterialMsg>
	{
		private static readonly NLog.ILogger logger = LogManager.GetCurrentClassLogger();
		private readonly ILifetimeScope lifetimeScope;
		private readonly IEventAggregator eventAggregator;
		private readonly WindowAccessor windowAccessor;
		private readonly DataAccessor dataAccessor;
		private readonly HttpAccessor httpAccessor;

		#region properties

		private TemplateInfoViewModel _currentTemplate;

		public TemplateInfoViewModel CurrentTemplate
		{
			get => _currentTemplate;
			set
			{
				if (Equals(_currentTemplate, value)) return;
				_currentTemplate = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentTemplate)));
			}
		}

		/// <summary>
		/// Materials is the conductor's own Items collection, so adding, removing or reordering
		/// through either name changes the same list, and closing an item removes it from both.
		/// </summary>
		public IObservableCollection<MaterialViewModel> Materials => Items;

		private MaterialViewModel _selectedMaterial;
		/// <summary>
		/// 当前选中的控件，除非是查看其他人正在操作的禁用控件时，这个值用来判断是否绘制了调节器
		/// </summary>
		public MaterialViewModel SelectedMaterial
		{
			get => _selectedMaterial;
			set
			{
				if (Equals(_selectedMaterial, value)) return;
				_selectedMaterial = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedMaterial)));
			}
		}
		private MaterialViewModel _newSelectedMaterial;
		/// <summary>
		/// 与SelectedMateiral相同，只是不受正在有人操作的禁用的控件影响
		/// </summary>
		public MaterialViewModel NewSelectedMaterial
		{
			get => _newSelectedMaterial;
			set
			{
				if (Equals(_newSelectedMaterial, value)) return;
				_newSelectedMaterial = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(NewSelectedMaterial)));
			}
		}

		private bool _isEditable;
		public bool IsEditable
		{
			get => _isEditable;
			set
			{
				if (_isEditable == value) return;
				_isEditable = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEditable)));
			}
		}

		/// <summary>
		/// 永远为true。
		/// 或许有必要由外部改变，然后指示是否可以编辑。
		/// 或许放在设备模型中更合理些。
		/// </summary>
		public bool CanDiagramResize => true;

		#endregion

		#region ctor

		public RealtimeViewModel(ILifetimeScope lifetimeScope
			, IEventAggregator eventAggregator
			, WindowAccessor windowAccessor
			, DataAccessor dataAccessor)
		{
			this.lifetimeScope = lifetimeScope;
			this.eventAggregator = eventAggregator;
			this.windowAccessor = windowAccessor;
			this.dataAccessor = dataAccessor;
			// HttpAccessor is resolved from the scope, and its websocket event stays attached
			// whether or not this screen is active, unlike the event aggregator subscription.
			httpAccessor = lifetimeScope.Resolve<HttpAccessor>();
			httpAccessor.WsMessageReceived += HttpAccessor_WsMessageReceived;
		}

		#endregion

		#region Methods

		/// <summary>
		/// 尝试加载模板。
		/// </summary>
		/// <param name="template"></param>
		private void TryLoadTemplate(TemplateInfoViewModel template)
		{
			try
			{
				// Captures the outgoing template's thumbnail while its elements are still shown
				// and CurrentTemplate still points to it.
				AutoSave();

				// Closes the old element view models so their resources are released before the
				// new set is activated; closing takes them out of Materials, then the list is
				// cleared, and the old selection goes with them.
				this.DeactivateAll(true);
				Materials.Clear();
				SelectedMaterial = null;

				CurrentTemplate = template;

				// A null template, or one with no data, leaves the board empty and CurrentTemplate
				// set to what was passed.
				if (template?.Template == null)
				{
					return;
				}

				// Each stored element model becomes a view model through the lifetime scope, and
				// all are activated together in stored order.
				var materials = template.Template.Materials.Select(dd => dd.ToViewModel(lifetimeScope));
				this.ActivateAll(materials);
			}
			catch (Exception ex)
			{
				logger.Error("TryLoadTemplate出错" + ex);
			}
		}


		/// <summary>
		/// 删除控件，目前没法用
		/// </summary>
		public void DeleteMaterial()
		{

		}
		/// <summary>
		/// 移动控件层级
		/// </summary>
		/// <param name="tier"></param>
		public void TopMaxMaterial(int tier)
		{
			// Without a selected element with a model there is nothing to move or persist.
			if (SelectedMaterial?.Material == null) { return; }
			var oldIndex = Materials.IndexOf(SelectedMaterial);
			var newIndex = 0;
			// Example with 5 elements and the selection at index 1: tier 1 gives index 4, tier 2
			// gives 3, tier 3 gives 0; with a single element tier 2 gives 0 instead of -1.
			switch (tier)
			{
				case 1:
					newIndex = Materials.Count - 1;
					break;
				case 2:
					newIndex = Materials.Count < 2 ? 0 : Materials.Count - 2;
					break;
				case 3:
					newIndex = 0;
					break;
			}
			// Any nonzero tier moves the element, including values with no case, which keep
			// newIndex at 0; tier 0 skips the move and only saves.
			if (tier != 0)
			{
				NewSelectedMaterial = SelectedMaterial;
				Materials.RemoveAt(oldIndex);
				Materials.Insert(newIndex, NewSelectedMaterial);
				// The element was taken out and reinserted, so it is activated again at its new
				// position.
				ActivateItem(NewSelectedMaterial);
			}


			if (CurrentTemplate?.Template != null)
			{
				if (tier != 0)
				{
					CurrentTemplate.Template.Materials.Insert(newIndex, NewSelectedMaterial.Material);
					CurrentTemplate.Template.Materials.RemoveAt(oldIndex);
				}
				var template = CurrentTemplate.Template;
				// The stored element list is rebuilt from the current view model order, skipping
				// null entries, before the template is upserted.
				var materials = Items.Where(dd => dd != null).Select(dd => dd.Material);
				template.Materials = materials.ToList();
				dataAccessor.Upsert(template);
			}
		}
		/// <summary>
		/// 尝试替换控件
		/// </summary>
		/// <param name="material"></param>
		private void TryReplaceMaterial(MaterialViewModel material)
		{
			if (SelectedMaterial?.Material == null) { return; }
			if (material?.Material == null) { return; }

			try
			{
				#region 先特殊处理热点控件

				// Dropping a text element onto a selected hotspot hands the text to the hotspot
				// instead of replacing the hotspot.
				if (SelectedMaterial is HotspotMaterialViewModel hotspot
					&& material is TextMaterialViewModel text)
				{
					hotspot.ReplaceTextMaterial(material);
					return;
				}

				// Counts how many of the two are text elements: a text and an image give 1 and
				// stop here, two texts give 2 and two non-texts give 0, both of which go on.
				if (new[] { SelectedMaterial is TextMaterialViewModel, material is TextMaterialViewModel }.Count(dd => dd) == 1)
				{
					// 选中目标和新控件中只有一个是文本控件时，不做替换。
					return;
				}

				#endregion

				var oldModel = SelectedMaterial.Material;
				// The dropped element is cloned and given the old element's size and position, so
				// it takes over the same spot on the board.
				var newModel = material.Clone() as MaterialViewModel;
				newModel.Material.Width = oldModel.Width;
				newModel.Material.Height = oldModel.Height;
				newModel.Material.X = oldModel.X;
				newModel.Material.Y = oldModel.Y;
				var oldIndex = Materials.IndexOf(SelectedMaterial);
				// Inserted at the old index so that, once the old element is closed and removed,
				// the new one holds the old layer position.
				Materials.Insert(oldIndex, newModel);
				ActivateItem(newModel);

				if (CurrentTemplate?.Template != null)
				{
					// The template's list is patched in place only if the old model is found in
					// it.
					var index = CurrentTemplate.Template.Materials.IndexOf(oldModel);
					if (index >= 0)
					{
						CurrentTemplate.Template.Materials.RemoveAt(index);
						CurrentTemplate.Template.Materials.Insert(index, newModel.Material);
					}
				}

				if (newModel is TrtcMaterialViewModel trtc)
				{
					trtc.Play();
				}

				// Closing the old element removes it from Items; the selection then moves to the
				// replacement.
				DeactivateItem(SelectedMaterial, true);
				SelectedMaterial = newModel;
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

		public async void Handle(MultiCameraMaterialMsg message)
		{

			// Only the first multi-camera element is handled; the member whose UserId equals
			// message.Material is removed from it.
			var MultiCamera = Items.OfType<MultiCameraMaterialViewModel>().FirstOrDefault();
			if (MultiCamera != null)
			{
				var MultiCameraItem = MultiCamera.Items.Where(dd => dd.UserId == message.Material).FirstOrDefault();
				MultiCamera.Items.Remove(MultiCameraItem);
				// Deactivating and then reactivating rebuilds the element so the shortened member
				// list is shown; it is not closed, so it keeps its place in the layer order.
				DeactivateItem(MultiCamera, false);
				ActivateItem(MultiCamera);
			}
		}

		/// <summary>
		/// 自动保存。
		/// </summary>
		private void AutoSave()
		{
			// Nothing is saved without a loaded template; failures are logged and never thrown to
			// the caller.
			if (CurrentTemplate?.Template == null) { return; }
			try
			{
				var template = CurrentTemplate.Template;
				logger.Debug("即将执行自动保存。template = {0}", CurrentTemplate.Name);

				if (GetView() is FrameworkElement view)
				{
					// FileMode.Create overwrites any existing thumbnail at the template's
					// thumbnail path.
					var filePath = template.TemplateThumbPictureFilePath();
					using (var stream = new FileStream(filePath, FileMode.Create))
					{
						ImageHelper.SaveJpeg(view, stream);
					}
				}

				logger.Debug("完成执行自动保存。");
				// Lets the template view model pick up the newly written image.
				CurrentTemplate.ReloadThumb();
			}
			catch (Exception ex)
			{
				logger.Error("AutoSave出错" + ex);
			}
		}

		/// <summary>
		/// Same as AutoSave, but first writes the element list back into the template and upserts
		/// it before capturing the thumbnail.
		/// </summary>
		private void AutoSave_带着本地数据库保存的版本()
		{
			if (CurrentTemplate?.Template == null) { return; }
			try
			{
				var template = CurrentTemplate.Template;
				logger.Debug("即将执行自动保存。template = {0}", CurrentTemplate.Name);

				var materials = Items.Where(dd => dd != null).Select(dd => dd.Material);
				template.Materials = materials.ToList();
				dataAccessor.Upsert(template);

				if (GetView() is FrameworkElement view)
				{
					var filePath = template.TemplateThumbPictureFilePath();
					using (var stream = new FileStream(filePath, FileMode.Create))
					{
						ImageHelper.SaveJpeg(view, stream);
					}
				}

				logger.Debug("完成执行自动保存。");
				CurrentTemplate.ReloadThumb();
			}
			catch (Exception ex)
			{
				logger.Error(ex);
			}
		}

		#endregion

		#region Event Handlers

		private void HttpAccessor_WsMessageReceived(object sender, EventArgs<WSMessageInfo> e)
		{
			if (e.Args.Command == CustomCommand.SocketCommandSendRequest)
			{
				var operated = e.Args.SocketCommand?.OperatingUserGuid;
				if (operated == null) { return; }
				// Every multi-camera element on the board is told to show the operating user's big
				// stream.
				Items.OfType<MultiCameraMaterialViewModel>().Apply(dd => dd.ChangeToMembersBigStream(operated));
			}
		}

		#endregion

		#region IActivate, IDeactivate

		protected override void OnActivate()
		{
			base.OnActivate();
			// Aggregated messages reach this screen only between activation and deactivation.
			eventAggregator.Subscribe(this);
		}
		protected override void OnDeactivate(bool close)
		{
			// The thumbnail is taken before the base deactivation deactivates or closes the
			// elements and before messages stop arriving.
			AutoSave();
			base.OnDeactivate(close);
			eventAggregator.Unsubscribe(this);
		}

		#endregion

		#region IHandle

		public void Handle(ChangeTemplateMsg message)
		{
			TryLoadTemplate(message.Template);
		}

		public void Handle(ReplaceMaterialMsg message)
		{
			TryReplaceMaterial(message.Material);
		}

		public void Handle(IsEditingChangedMsg message)
		{
			IsEditable = message.IsEditable;
			if (!IsEditable)
			{
				//已经退出管理员可编辑状态，则取消已选中的画板控件。
				this.SelectedMaterial = null;

			}
		}

		public void Handle(ReplaceHotspotSectionTextMsg message)
		{
			if (SelectedMaterial is HotspotMaterialViewModel item)
			{
				var section = message.Section;
				foreach (var text in item.Items)
				{
					// When the section has no text items, no child is changed.
					if (section.TextItems == null) { continue; }
					// For each hotspot child, the section's text entries whose HotspotId matches
					// the child's material Id are passed to ForFirst, whose callback copies the
					// entry's Text into the child's DisplayName.
					section.TextItems.Where(dd => dd.HotspotId == text.Material.Id)?.ForFirst(dd =>
					{
						text.DisplayName = dd.Text;
					});
				}
			}
		}

		#endregion

	}
}
