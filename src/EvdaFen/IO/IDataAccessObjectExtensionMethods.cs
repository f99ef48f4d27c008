/*
 * Extension methods for IDataAccessObject that send create, save and remove either to a shared
 * unit of work or straight to a shared SQLite connection. Other methods raise PropertyChanged on
 * the main thread, with the property name taken from a lambda. Both shared objects are held
 * through WeakReference, so these static properties do not keep them alive. Once a shared object
 * is collected, its getter returns null and the fallbacks apply.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using EvdaFen.Data;
using EvdaFen.Threading;
using UnityEngine;
using SQLite;

namespace EvdaFen.IO
{
    public static class IDataAccessObjectExtensionMethods
    {
		private const string WrongExpressionMessage = "Wrong expression\nshould be called with expression like\n() => PropertyName";
		private const string WrongUnaryExpressionMessage = "Wrong unary expression\nshould be called with expression like\n() => PropertyName"; 
		
		private static bool WarnedUnitOfWork = false;
        
		private static WeakReference _UnitOfWork = new System.WeakReference(null);
		public static IUnitOfWork UnitOfWork
		{
			// Returns null if nothing was set or if the unit of work has been garbage-collected.
			get { return _UnitOfWork.Target as IUnitOfWork; }
			set { _UnitOfWork.Target = value; }
		}

		/// <summary>
		/// Unlike Save and Remove, which only mark the object, this commits the unit of work
		/// immediately after marking it new.
		/// </summary>
		public static void Create(this IDataAccessObject dao)
        {
			var unitOfWork = UnitOfWork;
			if (unitOfWork != null)
			{
				unitOfWork.MarkNew(dao);
                unitOfWork.Commit();
			}
			else
			{
				// The bool result is discarded, so with no connection the call does nothing and
				// the caller is not told.
				Insert(dao);
			}
        }
		
        public static void Save(this IDataAccessObject dao)
        {
			var unitOfWork = UnitOfWork;
			if (unitOfWork != null)
			{
				// Only marks the object; nothing is written until that unit of work is committed
				// somewhere else.
				unitOfWork.MarkDirty(dao);
			}
			else
			{
				Update(dao);
			}
        }

        public static void Remove(this IDataAccessObject dao)
        {
			var unitOfWork = UnitOfWork;
			if (unitOfWork != null)
			{
				unitOfWork.MarkDeleted(dao);
			}
			else
			{
				Delete(dao);
			}
        }
		
		private static WeakReference _Connection = new System.WeakReference(null);
		public static ISQLiteConnection Connection
		{
			get { return _Connection.Target as ISQLiteConnection; }
			set { _Connection.Target = value; }
		}
		
        public static bool Insert(this IDataAccessObject dao)
        {
            ISQLiteConnection connection;
            if ((connection = Connection) == null)
                return false;

            // Returns true only when the connection reports a positive count. A zero count and a
            // missing connection both give false.
            return connection.Insert(dao) > 0;
        }

        public static bool Update(this IDataAccessObject dao)
        {
            ISQLiteConnection connection;
            if ((connection = Connection) == null)
                return false;

            return connection.Update(dao) > 0;
        }

        public static bool Delete(this IDataAccessObject dao)
        {
            ISQLiteConnection connection;
            if ((connection = Connection) == null)
                return false;

            return connection.Delete(dao) > 0;
        }

		/// <summary>
		/// For example, () =&gt; Name resolves to "Name", which is then raised through the string
		/// overload below.
		/// </summary>
		public static void RaisePropertyChanged<T>(this IDataAccessObject dao, Expression<Func<T>> property, System.ComponentModel.PropertyChangedEventHandler propertyChanged)
		{
			var propertyName = GetPropertyNameFromExpression(dao, property);
			dao.RaisePropertyChanged(propertyName, propertyChanged);
		}
		
		public static void RaisePropertyChanged(this IDataAccessObject dao, String propertyName, System.ComponentModel.PropertyChangedEventHandler propertyChanged)
		{
			var changedArgs = new PropertyChangedEventArgs(propertyName);
			
			Action invoker = () => {
				// A null handler is still dispatched, and the check inside the lambda turns it
				// into a no-op when it runs.
				var handler = propertyChanged;
				if (handler != null)
				{
					handler(dao, changedArgs);
				}
			};

			// This goes through UIThreadDispatcher, so the handler may not have run yet when this
			// method returns.
			dao.InvokeOnMainThread(invoker);
		}
		
		public static void InvokeOnMainThread(this IDataAccessObject dao, Action action)
		{
			UIThreadDispatcher.Instance.InvokeOrEnqueueOnMainThread(action);
		}
		
        /// <summary>
        /// The checks accept only an instance property, reached as a member access, whose declaring
        /// type fits the target. For () =&gt; Name on a DAO this gives "Name". A field access, a
        /// method call, a static property, or a property of an unrelated type throws
        /// ArgumentException.
        /// </summary>
        public static String GetPropertyNameFromExpression<T>(this IDataAccessObject target, Expression<Func<T>> expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            var memberExp = IDataAccessObjectExtensionMethods.FindMemberExpression(expression);
            if (memberExp == null)
            {
                throw new ArgumentException(WrongExpressionMessage, "expression");
            }

            var propInfo = memberExp.Member as PropertyInfo;
            if (propInfo == null)
            {
                throw new ArgumentException(WrongExpressionMessage, "expression");
            }

            var declaringType = propInfo.DeclaringType;
            if (declaringType == null)
            {
                throw new ArgumentException(WrongExpressionMessage, "expression");
            }

            // A null target skips the type check entirely.
            if (target != null && !declaringType.IsAssignableFrom(target.GetType()))
            {
                throw new ArgumentException(WrongExpressionMessage, "expression");
            }

            // Passing true also finds non-public getters, so a property with a private getter is
            // still accepted.
            var getMethod = propInfo.GetGetMethod(true);
            if (getMethod.IsStatic)
            {
                throw new ArgumentException(WrongExpressionMessage, "expression");
            }

            return propInfo.Name;
        }

        private static MemberExpression FindMemberExpression<T>(Expression<Func<T>> expression)
        {
            // A UnaryExpression body appears when the lambda's result is converted. For example,
            // Expression<Func<object>> with () => Count becomes Convert(Count), and this step
            // unwraps that conversion to reach Count.
            if (expression.Body is UnaryExpression)
            {
                var expr = (UnaryExpression)expression.Body;

                var mmberExpr = expr.Operand as MemberExpression;
                if (mmberExpr == null)
                {
                    throw new ArgumentException(WrongUnaryExpressionMessage, "expression");
                }

                return mmberExpr;
            }

            // Any other body shape yields null, which the caller turns into an ArgumentException.
            return expression.Body as MemberExpression;
        }
    }
}
