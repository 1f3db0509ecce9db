/*
 * Maps each material model type to the view model that presents it and builds that view model from
 * the container. The static constructor scans the assembly of MaterialViewModel for non-abstract
 * subclasses that carry ForModelAttribute and caches a map from ModelType to view-model type. A
 * view model without the attribute is skipped, and two view models naming the same model type
 * would make ToDictionary throw in the type initializer. ToViewModel looks up the material's exact
 * runtime type, so a subclass of a mapped model type is not matched.
 */
using Autofac;
using TalviRix.Client.Models;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using ObvoDex.Widgets;

namespace TalviRix.Client
{
	public static class MaterialExtension
	{
		private static readonly ConcurrentDictionary<Type, Type> cache;

		static MaterialExtension()
		{
			var mt = typeof(MaterialViewModel);
			var viewModelTypes = Assembly.GetAssembly(mt).GetTypes()
				.Where(tt => mt.IsAssignableFrom(tt))
				.Where(tt => !tt.IsAbstract);

			var combines = viewModelTypes
				.Select(vmt => new
				{
					vmt,
					mt = vmt.GetCustomAttribute<ForModelAttribute>()?.ModelType
				})
				.Where(a => a.mt != null)
				.Select(a => (mt: a.mt, vmt: a.vmt));

			cache = new ConcurrentDictionary<Type, Type>(combines.ToDictionary(dd => dd.mt, dd => dd.vmt));
		}

		/// <summary>
		/// 创建素材视图模型
		/// </summary>
		/// <param name="material"></param>
		/// <returns></returns>
		public static MaterialViewModel ToViewModel(this MaterialInfo material, ILifetimeScope container)
		{
			if (material == null)
			{
				throw new ArgumentNullException(nameof(material));
			}
			if (container == null)
			{
				throw new ArgumentNullException(nameof(container));
			}

			Type materialType = material.GetType();

			// The view model is resolved from the container, so its type needs a registration.
			// Material is set before LoadInfo runs, and the view model is returned only after both
			// steps.
			if (cache.TryGetValue(materialType, out var viewModelType))
			{
				MaterialViewModel viewModel = (MaterialViewModel)container.Resolve(viewModelType);
				viewModel.Material = material;
				viewModel.LoadInfo();
				return viewModel;
			}
			else
			{
				throw new NotSupportedException($"未对素材类型，定义视图模型。Model = {materialType}");
			}
		}
	}
}
