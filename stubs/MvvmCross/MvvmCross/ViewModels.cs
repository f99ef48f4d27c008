// Stand-in for MvvmCross: view models, requests, bundles, commands, app start and the view-model loader.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.ViewModels
{
    public interface IMvxViewModel
    {
        void Init(IMvxBundle parameters);
        void ReloadState(IMvxBundle state);
        void Start();
        void SaveState(IMvxBundle state);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle()
            : this(new Dictionary<string, string>())
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }

    public static class MvxBundleExtensionMethods
    {
        public static object Read(this IMvxBundle bundle, Type type)
        {
            var toReturn = Activator.CreateInstance(type);
            var parser = MvxStringToTypeParser.Default;
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanWrite))
            {
                string text;
                if (!bundle.Data.TryGetValue(property.Name, out text))
                    continue;
                if (!parser.TypeSupported(property.PropertyType))
                    continue;
                property.SetValue(toReturn, parser.ReadValue(text, property.PropertyType, property.Name), null);
            }
            return toReturn;
        }

        public static T Read<T>(this IMvxBundle bundle) where T : new()
        {
            return (T)bundle.Read(typeof(T));
        }

        public static void Write(this IMvxBundle bundle, object toStore)
        {
            foreach (var pair in toStore.ToSimplePropertyDictionary())
                bundle.Data[pair.Key] = pair.Value;
        }

        public static IEnumerable<object> CreateArgumentList(this IMvxBundle bundle, IEnumerable<ParameterInfo> requiredParameters, string debugText)
        {
            var parser = MvxStringToTypeParser.Default;
            var data = bundle != null ? bundle.Data : new Dictionary<string, string>();
            var argumentList = new List<object>();
            foreach (var parameter in requiredParameters)
            {
                if (parser.TypeSupported(parameter.ParameterType))
                {
                    string text;
                    if (data.TryGetValue(parameter.Name, out text))
                        argumentList.Add(parser.ReadValue(text, parameter.ParameterType, parameter.Name));
                    else if (parameter.IsOptional)
                        argumentList.Add(parameter.DefaultValue);
                    else
                        argumentList.Add(parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null);
                }
                else
                {
                    argumentList.Add(new MvxBundle(data).Read(parameter.ParameterType));
                }
            }
            return argumentList;
        }
    }

    public static class MvxViewModelExtensions
    {
        public static void CallBundleMethods(this IMvxViewModel viewModel, string methodName, IMvxBundle bundle)
        {
            var methods = viewModel.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && !m.IsAbstract && !m.IsGenericMethodDefinition)
                .ToList();
            foreach (var methodInfo in methods)
                viewModel.CallBundleMethod(methodInfo, bundle);
        }

        public static void CallBundleMethod(this IMvxViewModel viewModel, MethodInfo methodInfo, IMvxBundle bundle)
        {
            var parameters = methodInfo.GetParameters().ToArray();
            if (parameters.Length == 1 && parameters[0].ParameterType == typeof(IMvxBundle))
            {
                methodInfo.Invoke(viewModel, new object[] { bundle ?? new MvxBundle() });
                return;
            }
            var argumentList = (bundle ?? new MvxBundle()).CreateArgumentList(parameters, viewModel.GetType().Name).ToArray();
            try
            {
                methodInfo.Invoke(viewModel, argumentList);
            }
            catch (TargetInvocationException exception)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }

        public static IMvxBundle SaveStateBundle(this IMvxViewModel viewModel)
        {
            var toReturn = new MvxBundle();
            viewModel.SaveState(toReturn);
            return toReturn;
        }
    }

    public class MvxRequestedBy
    {
        public static MvxRequestedBy Unknown = new MvxRequestedBy(MvxRequestedByType.Unknown);
        public static MvxRequestedBy Bookmark = new MvxRequestedBy(MvxRequestedByType.Bookmark);
        public static MvxRequestedBy UserAction = new MvxRequestedBy(MvxRequestedByType.UserAction);
        public static MvxRequestedBy AutomatedService = new MvxRequestedBy(MvxRequestedByType.AutomatedService);
        public static MvxRequestedBy Other = new MvxRequestedBy(MvxRequestedByType.Other);

        public MvxRequestedBy()
            : this(MvxRequestedByType.Unknown)
        {
        }

        public MvxRequestedBy(MvxRequestedByType requestedByType, string additionalInfo = null)
        {
            Type = requestedByType;
            AdditionalInfo = additionalInfo;
        }

        public MvxRequestedByType Type { get; set; }
        public string AdditionalInfo { get; set; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle.SafeGetData();
            PresentationValues = presentationBundle.SafeGetData();
            RequestedBy = requestedBy ?? MvxRequestedBy.Unknown;
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
        public MvxRequestedBy RequestedBy { get; set; }

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
        {
            return new MvxViewModelRequest(viewModelType, null, null, MvxRequestedBy.Unknown);
        }
    }

    public class MvxViewModelRequest<TViewModel> : MvxViewModelRequest where TViewModel : IMvxViewModel
    {
        public MvxViewModelRequest(IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
            : base(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy)
        {
        }

        public static MvxViewModelRequest GetDefaultRequest()
        {
            return GetDefaultRequest(typeof(TViewModel));
        }
    }

    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
            : base(viewModelInstance.GetType(), null, null, MvxRequestedBy.Unknown)
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; private set; }
    }

    internal static class MvxBundleDataExtensions
    {
        public static IDictionary<string, string> SafeGetData(this IMvxBundle bundle)
        {
            if (bundle == null || bundle.Data == null)
                return new Dictionary<string, string>();
            return new Dictionary<string, string>(bundle.Data);
        }
    }

    public abstract class MvxPresentationHint
    {
    }

    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }

    public abstract class MvxMainThreadDispatchingObject
    {
        protected IMvxMainThreadDispatcher Dispatcher
        {
            get { return MvxSingleton<IMvxMainThreadDispatcher>.Instance; }
        }

        /// <summary>
        /// When no main-thread dispatcher is registered, this stub runs the action at once on the
        /// calling thread. MvvmCross's own InvokeOnMainThread does nothing in that case. So here,
        /// property-changed events raised while ShouldAlwaysRaiseInpcOnUserInterfaceThread is true
        /// still reach their handlers without a dispatcher, where MvvmCross would drop them.
        /// </summary>
        protected void InvokeOnMainThread(Action action)
        {
            var dispatcher = Dispatcher;
            if (dispatcher != null)
                dispatcher.RequestMainThreadAction(action);
            else
                action();
        }
    }

    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _shouldAlwaysRaiseInpcOnUserInterfaceThread;

        public bool ShouldAlwaysRaiseInpcOnUserInterfaceThread()
        {
            return _shouldAlwaysRaiseInpcOnUserInterfaceThread;
        }

        public void ShouldAlwaysRaiseInpcOnUserInterfaceThread(bool value)
        {
            _shouldAlwaysRaiseInpcOnUserInterfaceThread = value;
        }

        protected MvxNotifyPropertyChanged()
        {
            var cache = MvxSingleton<IMvxSingletonCache>.Instance;
            var settings = cache == null ? null : cache.Settings;
            ShouldAlwaysRaiseInpcOnUserInterfaceThread(settings == null || settings.AlwaysRaiseInpcOnUserInterfaceThread);
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(GetPropertyNameFromExpression(property));
        }

        public void RaisePropertyChanged(string whichProperty)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(string.Empty));
        }

        public void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            if (PropertyChanged == null)
                return;

            if (InterceptRaisePropertyChanged(changedArgs) == MvxInpcInterceptionResult.DoNotRaisePropertyChanged)
                return;

            Action raiseAction = () =>
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, changedArgs);
            };

            if (ShouldAlwaysRaiseInpcOnUserInterfaceThread())
                InvokeOnMainThread(raiseAction);
            else
                raiseAction();
        }

        protected virtual MvxInpcInterceptionResult InterceptRaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            var cache = MvxSingleton<IMvxSingletonCache>.Instance;
            var interceptor = cache == null ? null : cache.InpcInterceptor;
            if (interceptor != null)
                return interceptor.Intercept(this, changedArgs);
            return MvxInpcInterceptionResult.NotIntercepted;
        }

        internal static string GetPropertyNameFromExpression<T>(Expression<Func<T>> expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");
            var body = expression.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            var memberExpression = body as MemberExpression;
            if (memberExpression == null)
                throw new ArgumentException("Expression must be a property access", "expression");
            return memberExpression.Member.Name;
        }
    }

    public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
    {
        protected IMvxViewDispatcher ViewDispatcher
        {
            get { return MvxSingleton<IMvxMainThreadDispatcher>.Instance as IMvxViewDispatcher; }
        }

        protected bool ChangePresentation(MvxPresentationHint hint)
        {
            var viewDispatcher = ViewDispatcher;
            if (viewDispatcher != null)
                return viewDispatcher.ChangePresentation(hint);
            return false;
        }

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterValuesObject.ToSimplePropertyDictionary(), presentationBundle, requestedBy);
        }

        protected bool ShowViewModel<TViewModel>(IDictionary<string, string> parameterValues, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), new MvxBundle(parameterValues.ToSimplePropertyDictionary()), presentationBundle, requestedBy);
        }

        protected bool ShowViewModel<TViewModel>(IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
            where TViewModel : IMvxViewModel
        {
            return ShowViewModel(typeof(TViewModel), parameterBundle, presentationBundle, requestedBy);
        }

        protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            return ShowViewModel(viewModelType, new MvxBundle(parameterValuesObject.ToSimplePropertyDictionary()), presentationBundle, requestedBy);
        }

        protected bool ShowViewModel(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            return ShowViewModelImpl(viewModelType, parameterBundle, presentationBundle, requestedBy);
        }

        private bool ShowViewModelImpl(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            MvxTrace.Trace("Showing ViewModel {0}", viewModelType.Name);
            var viewDispatcher = ViewDispatcher;
            if (viewDispatcher != null)
                return viewDispatcher.ShowViewModel(new MvxViewModelRequest(viewModelType, parameterBundle, presentationBundle, requestedBy));
            return false;
        }
    }

    public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
    {
        protected MvxViewModel()
        {
            RequestedBy = MvxRequestedBy.Unknown;
        }

        public MvxRequestedBy RequestedBy { get; set; }

        public void Init(IMvxBundle parameters)
        {
            InitFromBundle(parameters);
        }

        public void ReloadState(IMvxBundle state)
        {
            ReloadFromBundle(state);
        }

        public virtual void Start()
        {
        }

        public void SaveState(IMvxBundle state)
        {
            SaveStateToBundle(state);
        }

        protected virtual void InitFromBundle(IMvxBundle parameters)
        {
        }

        protected virtual void ReloadFromBundle(IMvxBundle state)
        {
        }

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return ChangePresentation(new MvxClosePresentationHint(viewModel));
        }
    }

    public class MvxDefaultViewModelLocator : IMvxViewModelLocator
    {
        public virtual bool TryLoad(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState, out IMvxViewModel viewModel)
        {
            viewModel = null;
            try
            {
                viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
            }
            catch (Exception exception)
            {
                MvxTrace.Warning("Problem creating viewModel of type {0} - problem {1}", viewModelType.Name, exception.ToLongString());
                return false;
            }

            // An exception thrown by an Init or ReloadState method leaves this stub's TryLoad
            // unhandled and reaches the caller. MvvmCross's default locator catches those
            // failures, traces a warning and returns false, so its loader reports them as its own
            // MvxException instead.
            CallCustomInitMethods(viewModel, parameterValues);
            if (savedState != null)
                CallReloadStateMethods(viewModel, savedState);
            viewModel.Start();
            return true;
        }

        protected virtual void CallCustomInitMethods(IMvxViewModel viewModel, IMvxBundle parameterValues)
        {
            viewModel.CallBundleMethods("Init", parameterValues);
        }

        protected virtual void CallReloadStateMethods(IMvxViewModel viewModel, IMvxBundle savedState)
        {
            viewModel.CallBundleMethods("ReloadState", savedState);
        }
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        private IMvxViewModelLocatorCollection _locatorCollection;

        protected IMvxViewModelLocatorCollection LocatorCollection
        {
            get { return _locatorCollection ?? (_locatorCollection = Mvx.Resolve<IMvxViewModelLocatorCollection>()); }
        }

        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request.ViewModelType == typeof(MvxNullViewModel))
                return new MvxNullViewModel();

            var instanceRequest = request as MvxViewModelInstanceRequest;
            if (instanceRequest != null)
                return instanceRequest.ViewModelInstance;

            var viewModelLocator = LocatorCollection.FindViewModelLocator(request);
            IMvxViewModel viewModel;
            var parameterValues = new MvxBundle(request.ParameterValues);
            if (!viewModelLocator.TryLoad(request.ViewModelType, parameterValues, savedState, out viewModel))
                throw new MvxException("Failed to construct and initialize ViewModel for type {0} from locator {1} - check MvxTrace for more information",
                    request.ViewModelType, viewModelLocator.GetType().Name);
            var mvxViewModel = viewModel as MvxViewModel;
            if (mvxViewModel != null)
                mvxViewModel.RequestedBy = request.RequestedBy;
            return viewModel;
        }
    }

    public class MvxNullViewModel : MvxViewModel
    {
    }

    public abstract class MvxApplication : IMvxApplication
    {
        private IMvxViewModelLocator _defaultLocator;

        protected IMvxViewModelLocator DefaultLocator
        {
            get { return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator()); }
        }

        protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new MvxDefaultViewModelLocator();
        }

        public virtual void LoadPlugins(IMvxPluginManager pluginManager)
        {
        }

        public virtual void Initialize()
        {
        }

        public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
        {
            return DefaultLocator;
        }

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
        {
            Mvx.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
        }

        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton(appStart);
        }

        protected IEnumerable<Type> CreatableTypes()
        {
            return CreatableTypes(GetType().Assembly);
        }

        protected IEnumerable<Type> CreatableTypes(Assembly assembly)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any());
        }
    }

    public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null)
        {
            if (hint != null)
                MvxTrace.Trace("Hint ignored in default MvxAppStart");
            ShowViewModel<TViewModel>();
        }
    }

    public abstract class MvxCommandBase
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
                return;
            var dispatcher = MvxSingleton<IMvxMainThreadDispatcher>.Instance;
            if (dispatcher != null)
                dispatcher.RequestMainThreadAction(() => handler(this, EventArgs.Empty));
            else
                handler(this, EventArgs.Empty);
        }
    }

    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Func<bool> _canExecute;
        private readonly Action _execute;

        public MvxCommand(Action execute)
            : this(execute, null)
        {
        }

        public MvxCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute();
        }

        public void Execute()
        {
            Execute(null);
        }
    }

    public class MvxCommand<T> : MvxCommandBase, IMvxCommand
    {
        private readonly Func<T, bool> _canExecute;
        private readonly Action<T> _execute;

        public MvxCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public MvxCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute((T)typeof(T).MakeSafeValueCore(parameter));
        }

        public bool CanExecute()
        {
            return CanExecute(null);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute((T)typeof(T).MakeSafeValueCore(parameter));
        }

        public void Execute()
        {
            Execute(null);
        }
    }

    internal static class MvxCommandValueExtensions
    {
        public static object MakeSafeValueCore(this Type type, object value)
        {
            if (value == null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value.ToString(), true);
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
