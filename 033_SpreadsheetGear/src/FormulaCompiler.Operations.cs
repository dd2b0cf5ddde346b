/*
 * Builds the node objects of a compiled formula tree and keeps the compiler's recalculation and
 * dependency state. The three opcode factories map an integer opcode plus its arguments to a
 * concrete BondFunctions node. Arguments come either from slots of NodeStack or from an array, and
 * an opcode with no case gets a NameErrorFunction. CreateOperationWithDate handles a few opcodes
 * itself and sends the rest to CreateOperationFromArray. The binary builders pick specialised node
 * classes from what tryCalculateMultiplier reports or from a constant exponent. SetFormula parses
 * text through FormulaTokenizer and resultFactory with DisableNodeCache raised, and lowers it
 * again on success and on exception. The other methods keep caches and pending and recalc cell
 * chains, and set up the dependency walk in the context returned by
 * arg_IFormulaCalculationContext.
 */
using System;

internal sealed partial class FormulaCompiler : FormulaNodeBase
{
	/// <summary>Creates a node given an opcode and its arguments on the node stack.</summary>
	/// <param name="subexpressionType">The kind of node to create.</param>
	/// <param name="opcode">The opcode to be used to identify the node type.</param>
	/// <param name="firstArg">The index of the first argument on the node stack.</param>
	/// <param name="numArgs">The number of arguments.</param>
	/// <param name="settings">The formula settings that affect how the node behaves.</param>
	/// <returns>A new node of the specified type.</returns>
	internal BondFunctions.Argument CreateOperation(
		BondFunctions.CalcKind.NodeKind subexpressionType
		, int opcode
		, int firstArg
		, int numArgs
		, GradientFillFormat settings)
	{
		// The check runs only when more than one argument was pushed, and it gets the stack range
		// before any case indexes past firstArg. With zero or one argument no check is made.
		if (numArgs > 1)
			assert_invalid_num_args(firstArg, numArgs);

		// Every case, including default, assigns node, so it is always set when the switch ends.
		BondFunctions.Argument node;
		// zvArgs is the live NodeStack, not a copy. Each case reads its operands from consecutive
		// slots starting at firstArg, so the caller must have pushed them in that order.
		BondFunctions.Argument[] zvArgs = NodeStack;
		// Each case reads a fixed number of slots set by the node class it builds, whatever
		// numArgs says. For example, opcode 97 reads firstArg and firstArg + 1, and opcode 273
		// reads four slots.
		switch (opcode)
		{
			// Single-operand cases like this read only zvArgs[firstArg]; any slots after it are
			// left untouched.
			case 24:
				node = new BondFunctions.AbsFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 99:
				node = new BondFunctions.AcosFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 233:
				node = new BondFunctions.AcoshFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 75:
				node = new BondFunctions.SafeDivisionNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 98:
				node = new BondFunctions.ProductNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 232:
				node = new BondFunctions.SumSquaresNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 18:
				node = new BondFunctions.MaxNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 97:
				// Two-operand node: the left operand is at firstArg and the right at firstArg + 1,
				// in push order.
				node = new BondFunctions.PowerNode(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 234:
				node = new BondFunctions.MinNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 273:
				// Four consecutive slots, firstArg through firstArg + 3, are passed in stack
				// order.
				node = new BondFunctions.BetaDistributionNode(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 288:
				node = new BondFunctions.ConcatenateNode2(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 111:
				node = new BondFunctions.UnaryTextFunctionNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 274:
				node = new BondFunctions.ChiDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 275:
				node = new BondFunctions.ChiInvFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 306:
				node = new BondFunctions.SequenceOperations(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 162:
				node = new BondFunctions.UnaryRangeFunctionNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 121:
				node = new BondFunctions.SingleValueFunctionNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 77:
				node = new BondFunctions.ColumnsFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 276:
				node = new BondFunctions.CombinFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 277:
				node = new BondFunctions.TernaryStatHelpers(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			// These seven opcodes share one node class. The opcode is passed on so the node can
			// tell them apart.
			case 307:
			case 308:
			case 311:
			case 312:
			case 313:
			case 314:
			case 315:
				node = new BondFunctions.StatisticalRegressionNode(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], opcode);
				break;
			case 16:
				node = new BondFunctions.ScalarPassThroughNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 230:
				node = new BondFunctions.HyperbolicCosineNode(subexpressionType, zvArgs[firstArg]);
				break;
			case 347:
				// This node takes an array, so the single stack slot is wrapped in a new
				// one-element array. CreateOperationFromArray hands over the caller's array
				// directly for the same opcode.
				node = new BondFunctions.ColumnReductionNode(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg] });
				break;
			case 346:
				// Two stack slots are wrapped in a two-element array. The opcode is forwarded
				// because opcode 345 builds the same class in CreateOperationFromArray.
				node = new BondFunctions.ConditionalAggregateFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1] }, opcode);
				break;
			case 278:
				node = new BondFunctions.TernaryMathHelpers(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 65:
				// The Date1904 flag is read from settings here and passed to the node, so settings
				// must be non-null for this opcode.
				node = new BondFunctions.FlaggedTernaryFunctionNode(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], settings.Date1904);
				break;
			case 351:
				node = new BondFunctions.FlaggedIndexedTernaryNode(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], settings.Date1904);
				break;
			case 140:
				node = new BondFunctions.DateValueFunction(subexpressionType, zvArgs[firstArg]);
				break;
			// Six opcodes share DatePartFunction. Each passes its own opcode along with the
			// Date1904 flag.
			case 67:
			case 68:
			case 69:
			case 71:
			case 72:
			case 73:
				node = new BondFunctions.DatePartFunction(subexpressionType, zvArgs[firstArg], opcode, settings.Date1904);
				break;
			// Twelve opcodes build a DatabaseFunction from three consecutive slots and are told
			// apart by the forwarded opcode.
			case 40:
			case 41:
			case 42:
			case 43:
			case 44:
			case 45:
			case 47:
			case 189:
			case 195:
			case 196:
			case 199:
			case 235:
				node = new BondFunctions.DatabaseFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], opcode);
				break;
			case 343:
				node = new BondFunctions.Identity(subexpressionType, zvArgs[firstArg]);
				break;
			case 261:
				node = new BondFunctions.IntegerPart(subexpressionType, zvArgs[firstArg]);
				break;
			case 279:
				node = new BondFunctions.Sign(subexpressionType, zvArgs[firstArg]);
				break;
			case 117:
				node = new BondFunctions.Equality(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 21:
				node = new BondFunctions.Absolute(subexpressionType, zvArgs[firstArg]);
				break;
			case 280:
				node = new BondFunctions.ArgumentTripleOperations(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 184:
				node = new BondFunctions.SquareRoot(subexpressionType, zvArgs[firstArg]);
				break;
			case 35:
				// Zero-operand node: nothing is read from the stack, so firstArg is ignored.
				node = new BondFunctions.LogicalFalse(subexpressionType);
				break;
			case 281:
			case 282:
				// Two opcodes share PeriodicRate with three operands; the opcode selects the
				// variant.
				node = new BondFunctions.PeriodicRate(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], opcode);
				break;
			case 283:
				node = new BondFunctions.Tangent(subexpressionType, zvArgs[firstArg]);
				break;
			case 284:
				node = new BondFunctions.Log10(subexpressionType, zvArgs[firstArg]);
				break;
			case 285:
				node = new BondFunctions.Concatenation(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 309:
				node = new BondFunctions.ForecastFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 252:
				node = new BondFunctions.PercentileFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1] });
				break;
			case 310:
				node = new BondFunctions.VarianceFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1] });
				break;
			case 286:
				node = new BondFunctions.InverseGammaFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 287:
				node = new BondFunctions.InverseBetaFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 271:
				node = new BondFunctions.ValueTransformFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 289:
				node = new BondFunctions.HypGeomDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 244:
				node = new BondFunctions.InfoFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 25:
				node = new BondFunctions.IntFunction(subexpressionType, zvArgs[firstArg]);
				break;
			// Eight opcodes map to IsTypeFunction on one operand, with the opcode kept for the
			// node to branch on.
			case 2:
			case 3:
			case 126:
			case 127:
			case 128:
			case 129:
			case 190:
			case 198:
				node = new BondFunctions.IsTypeFunction(subexpressionType, zvArgs[firstArg], opcode);
				break;
			case 350:
				node = new BondFunctions.IspmtFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 105:
				node = new BondFunctions.IsRefFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 32:
			case 211:
				node = new BondFunctions.LenFunction(subexpressionType, zvArgs[firstArg], opcode);
				break;
			case 22:
				node = new BondFunctions.LnFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 23:
				node = new BondFunctions.Log10Function(subexpressionType, zvArgs[firstArg]);
				break;
			case 291:
				node = new BondFunctions.LogInvFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 290:
				node = new BondFunctions.LogNormDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 112:
				node = new BondFunctions.LowerFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 163:
				node = new BondFunctions.MDetermFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 31:
			case 210:
				node = new BondFunctions.MidFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], opcode);
				break;
			case 164:
				node = new BondFunctions.MInverseFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 61:
				// MirrFunction takes an array, so three stack slots are gathered into a new array.
				node = new BondFunctions.MirrFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2] });
				break;
			case 165:
				node = new BondFunctions.MMultFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 39:
				node = new BondFunctions.ModFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 131:
				node = new BondFunctions.ToNumberFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 10:
				// No operands are read; the node is built from the kind alone.
				node = new BondFunctions.NotAvailableFunction(subexpressionType);
				break;
			case 292:
				node = new BondFunctions.NegBinomDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 293:
				node = new BondFunctions.NormDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 295:
				node = new BondFunctions.NormInvFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 294:
				node = new BondFunctions.NormSDistFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 296:
				node = new BondFunctions.NormSInvFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 38:
				node = new BondFunctions.NotFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 74:
				node = new BondFunctions.NowFunction(subexpressionType);
				break;
			case 298:
				node = new BondFunctions.OddFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 299:
				node = new BondFunctions.PowerFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 19:
				node = new BondFunctions.PiFunction(subexpressionType);
				break;
			case 300:
				node = new BondFunctions.DistributionFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 337:
				node = new BondFunctions.BinaryOperatorFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 114:
				node = new BondFunctions.RegisterFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 342:
				node = new BondFunctions.ConversionFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 63:
				node = new BondFunctions.RandomFunction(subexpressionType);
				break;
			case 119:
			case 207:
				// Two opcodes share ReplaceFunction. It is the only multi-opcode case here that
				// reads four operands.
				node = new BondFunctions.ReplaceFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3], opcode);
				break;
			case 30:
				node = new BondFunctions.ReptFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 27:
				node = new BondFunctions.RoundFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 212:
			case 213:
				node = new BondFunctions.RoundDirectionFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], opcode);
				break;
			case 76:
				node = new BondFunctions.RowsFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 26:
				node = new BondFunctions.SignFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 15:
				node = new BondFunctions.SinFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 229:
				node = new BondFunctions.SinhFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 142:
				node = new BondFunctions.SlnFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 325:
			case 326:
			case 327:
			case 328:
			case 331:
				// Five opcodes share this node. Their two operands are wrapped in an array, and
				// the opcode is forwarded.
				node = new BondFunctions.OrderStatisticFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1] }, opcode);
				break;
			case 20:
				node = new BondFunctions.SqrtFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 297:
				node = new BondFunctions.StandardizeFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 303:
			case 304:
			case 305:
				// Three opcodes share SumXYFunction with two operands.
				node = new BondFunctions.SumXYFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], opcode);
				break;
			case 143:
				node = new BondFunctions.SydFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			case 130:
				node = new BondFunctions.TextValueFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 17:
				node = new BondFunctions.TanFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 231:
				node = new BondFunctions.TanhFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 48:
				node = new BondFunctions.TextFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 66:
				// Three operands plus the Date1904 flag from settings.
				node = new BondFunctions.TimeFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], settings.Date1904);
				break;
			case 141:
				node = new BondFunctions.TimeValueFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 301:
				node = new BondFunctions.TDistFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2]);
				break;
			case 332:
				node = new BondFunctions.TInvFunction(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1]);
				break;
			case 221:
				node = new BondFunctions.ConstantFunction(subexpressionType);
				break;
			case 83:
				node = new BondFunctions.TransposeFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 118:
				node = new BondFunctions.AssignmentFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 34:
				node = new BondFunctions.TrueFunction(subexpressionType);
				break;
			case 316:
				// Four stack slots are gathered into an array for TTestFunction, matching the
				// array form CreateOperationFromArray uses for opcode 316.
				node = new BondFunctions.TTestFunction(subexpressionType, new BondFunctions.Argument[] { zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3] });
				break;
			case 86:
				node = new BondFunctions.ByteCountFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 113:
				node = new BondFunctions.ReferenceFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 33:
				node = new BondFunctions.SumFunction(subexpressionType, zvArgs[firstArg]);
				break;
			case 302:
				node = new BondFunctions.GammaFunction2(subexpressionType, zvArgs[firstArg], zvArgs[firstArg + 1], zvArgs[firstArg + 2], zvArgs[firstArg + 3]);
				break;
			// Any opcode not listed lands here, and the node keeps the opcode and every pushed
			// argument.
			default:
				// The array is sized from numArgs, not from a per-opcode count. With numArgs of 0
				// it is empty and ArrayHelper.ᜀ is not called.
				BondFunctions.Argument[] zvs = new BondFunctions.Argument[numArgs];
				if (numArgs > 0)
					ArrayHelper.ᜀ(zvArgs, firstArg, zvs, 0, numArgs);
				// NameErrorFunction receives the opcode, so the unmatched code stays available on
				// the node.
				node = new BondFunctions.NameErrorFunction(subexpressionType, zvs, opcode);
				break;
		}

		return node;
	}

	/// <summary>Creates a node given an opcode, number of arguments and a result kind.</summary>
	/// <param name="subexpressionType">The kind of node to create.</param>
	/// <param name="opcode">The opcode to be used to identify the node type.</param>
	/// <param name="firstArg">The index on the node stack of the first argument.</param>
	/// <param name="numArgs">The number of arguments.</param>
	/// <param name="geNode">The result kind for this node.</param>
	/// <param name="settings">The formula settings that affect how the node behaves.</param>
	/// <returns>A new node of the specified type.</returns>
	internal BondFunctions.Argument CreateOperationWithDate(
		BondFunctions.CalcKind.NodeKind subexpressionType
		, int opcode
		, int firstArg
		, int numArgs
		, ResultKind geNode
		, GradientFillFormat settings)
	{
		// Same guard as CreateOperation: it runs only for two or more arguments, before any stack
		// slot is read.
		if (numArgs > 1)
			assert_invalid_num_args(firstArg, numArgs);

		BondFunctions.Argument node;
		// Operands are again read in place from NodeStack starting at firstArg.
		BondFunctions.Argument[] zvArgs = NodeStack;

		// Opcode 4 becomes a ParenthesisNode only when exactly one argument was pushed. With any
		// other count it falls through to CreateOperationFromArray, where case 4 builds a
		// SumArgumentsFunction.
		if (opcode == 4 && numArgs == 1)
			node = new BondFunctions.ParenthesisNode(subexpressionType, zvArgs[firstArg]);
		else if (opcode == 1)
			node = new BondFunctions.IfFunction
				(subexpressionType
				, zvArgs[firstArg]
				, zvArgs[firstArg + 1]
				, numArgs == 3 ? zvArgs[firstArg + 2] : null
				);
		else
		{
			// All other opcodes need their arguments as an array, so numArgs slots from firstArg
			// go into a fresh array.
			BondFunctions.Argument[] zvs = new BondFunctions.Argument[numArgs];
			// When numArgs is 0 the empty array is kept and ArrayHelper.ᜀ is skipped.
			if (numArgs > 0)
				ArrayHelper.ᜀ(zvArgs, firstArg, zvs, 0, numArgs);

			// Every opcode except 255 goes to the array-based switch, which also covers opcodes
			// CreateOperation does not list.
			if (opcode != 255)
				node = CreateOperationFromArray(subexpressionType, opcode, zvs, geNode, settings);
			else
			{
				// For opcode 255 the slot just below the first argument holds the function
				// identifier. firstArg is decremented before indexing, so with firstArg 5 the
				// identifier is NodeStack[4] and the arguments, already copied, start at slot 5.
				// The identifier is not part of zvs.
				BondFunctions.Argument id = zvArgs[--firstArg];
				// BondFunctions.CreateFunction is tried first with the settings, arguments and
				// identifier.
				node = BondFunctions.CreateFunction(settings, subexpressionType, zvs, id);
				// When CreateFunction returns null, a CustomFunctionNode is built that holds this
				// compiler, the arguments and the identifier.
				if (node == null)
					node = new BondFunctions.CustomFunctionNode(this, subexpressionType, zvs, id);
			}
		}

		// node is assigned on every branch above.
		return node;
	}

	/// <summary>Creates a node given an opcode, argument nodes, and settings.</summary>
	/// <param name="subexpressionType">The kind of node to create.</param>
	/// <param name="opcode">The opcode to be used to identify the node type.</param>
	/// <param name="argSubexpressions">The array of argument nodes.</param>
	/// <param name="geNode">The result kind for this node.</param>
	/// <param name="settings">The formula settings for this node.</param>
	/// <returns>A new node of the specified type.</returns>
	internal BondFunctions.Argument CreateOperationFromArray(
		BondFunctions.CalcKind.NodeKind subexpressionType
		, int opcode
		, BondFunctions.Argument[] argSubexpressions
		, ResultKind geNode
		, GradientFillFormat settings)
	{
		// Unlike the stack-based factory, no arity check is made here. Each case passes the whole
		// array or indexes fixed positions in it.
		BondFunctions.Argument node;
		switch (opcode)
		{
			// Most cases pass argSubexpressions unchanged, so the node receives the caller's array
			// itself.
			case 219:
				node = new BondFunctions.AddressFunction(subexpressionType, argSubexpressions);
				break;
			case 36:
				node = new BondFunctions.AndFunction(subexpressionType, argSubexpressions);
				break;
			case 269:
				node = new BondFunctions.AverageNode(subexpressionType, argSubexpressions);
				break;
			// Opcodes 5 and 361 share MedianNode and are told apart by the forwarded opcode.
			case 5:
			case 361:
				node = new BondFunctions.MedianNode(subexpressionType, argSubexpressions, opcode);
				break;
			// Two opcodes share InterpolationNode and are told apart by the forwarded opcode.
			case 270:
			case 272:
				node = new BondFunctions.InterpolationNode(subexpressionType, argSubexpressions, opcode);
				break;
			case 125:
				node = new BondFunctions.CellFunction(subexpressionType, argSubexpressions);
				break;
			case 100:
				node = new BondFunctions.ChooseFunction(subexpressionType, argSubexpressions);
				break;
			case 9:
				node = new BondFunctions.ColumnFunction(subexpressionType, argSubexpressions);
				break;
			case 336:
				node = new BondFunctions.SumOfArgumentsNode(subexpressionType, argSubexpressions);
				break;
			// Opcodes 0 and 169 both build CountFunctionNode and keep their opcode.
			case 0:
			case 169:
				node = new BondFunctions.CountFunctionNode(subexpressionType, argSubexpressions, opcode);
				break;
			case 347:
				node = new BondFunctions.ColumnReductionNode(subexpressionType, argSubexpressions);
				break;
			case 346:
				node = new BondFunctions.ConditionalAggregateFunction(subexpressionType, argSubexpressions, opcode);
				break;
			// Twelve opcodes share DatabaseFunction and are told apart by the forwarded opcode.
			case 40:
			case 41:
			case 42:
			case 43:
			case 44:
			case 45:
			case 47:
			case 189:
			case 195:
			case 196:
			case 199:
			case 235:
				// DatabaseFunction takes three separate operands, so the array must hold at least
				// three elements or indexing [2] throws IndexOutOfRangeException.
				node = new BondFunctions.DatabaseFunction(subexpressionType, argSubexpressions[0], argSubexpressions[1], argSubexpressions[2], opcode);
				break;
			case 220:
				// The Date1904 flag from settings is passed to the node.
				node = new BondFunctions.Days360Function(subexpressionType, argSubexpressions, settings.Date1904);
				break;
			case 247:
				node = new BondFunctions.FrenchDegressiveDepreciation(subexpressionType, argSubexpressions);
				break;
			case 144:
				node = new BondFunctions.DecliningBalanceDepreciation(subexpressionType, argSubexpressions);
				break;
			// Three opcodes share TextFormat and are told apart by the forwarded opcode.
			case 13:
			case 14:
			case 204:
				node = new BondFunctions.TextFormat(subexpressionType, argSubexpressions, opcode);
				break;
			case 252:
				node = new BondFunctions.PercentileFunction(subexpressionType, argSubexpressions);
				break;
			case 310:
				node = new BondFunctions.VarianceFunction(subexpressionType, argSubexpressions);
				break;
			// Four opcodes map to FindPosition with the opcode forwarded.
			case 82:
			case 124:
			case 205:
			case 206:
				node = new BondFunctions.FindPosition(subexpressionType, argSubexpressions, opcode);
				break;
			case 57:
				node = new BondFunctions.ParameterizedDistribution(subexpressionType, argSubexpressions);
				break;
			case 319:
				node = new BondFunctions.GeometricMeanFunction(subexpressionType, argSubexpressions);
				break;
			// Opcodes 49 to 52 share TrendFunction with the opcode forwarded.
			case 49:
			case 50:
			case 51:
			case 52:
				node = new BondFunctions.TrendFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 320:
				node = new BondFunctions.HarmonicMeanFunction(subexpressionType, argSubexpressions);
				break;
			case 101:
			case 102:
				node = new BondFunctions.CountedFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 359:
				node = new BondFunctions.HyperlinkFunction(subexpressionType, argSubexpressions);
				break;
			case 29:
				node = new BondFunctions.IndexFunction(subexpressionType, argSubexpressions);
				break;
			case 148:
				node = new BondFunctions.IndirectFunction(subexpressionType, argSubexpressions);
				break;
			case 167:
			case 168:
				node = new BondFunctions.PaymentPartFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 62:
				node = new BondFunctions.IrrFunction(subexpressionType, argSubexpressions);
				break;
			case 322:
			case 323:
				node = new BondFunctions.VarianceFunction2(subexpressionType, argSubexpressions, opcode);
				break;
			// Four opcodes share LeftRightFunction and keep their opcode.
			case 115:
			case 116:
			case 208:
			case 209:
				node = new BondFunctions.LeftRightFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 109:
				node = new BondFunctions.LogFunction(subexpressionType, argSubexpressions);
				break;
			case 28:
				node = new BondFunctions.LookupFunction(subexpressionType, argSubexpressions);
				break;
			case 64:
				node = new BondFunctions.MatchFunction(subexpressionType, argSubexpressions);
				break;
			case 7:
			case 362:
				node = new BondFunctions.MaxFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 227:
				node = new BondFunctions.MedianFunction(subexpressionType, argSubexpressions);
				break;
			case 6:
			case 363:
				node = new BondFunctions.MinFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 61:
				node = new BondFunctions.MirrFunction(subexpressionType, argSubexpressions);
				break;
			case 330:
				node = new BondFunctions.ModeFunction(subexpressionType, argSubexpressions);
				break;
			case 58:
				node = new BondFunctions.NperFunction(subexpressionType, argSubexpressions);
				break;
			case 11:
				node = new BondFunctions.NpvFunction(subexpressionType, argSubexpressions);
				break;
			case 78:
				// This is the only case in the switch that passes geNode, the result kind, to the
				// node.
				node = new BondFunctions.OffsetFunction(subexpressionType, argSubexpressions, geNode);
				break;
			case 37:
				node = new BondFunctions.OrFunction(subexpressionType, argSubexpressions);
				break;
			case 329:
				node = new BondFunctions.PercentRankFunction2(subexpressionType, argSubexpressions);
				break;
			case 59:
				node = new BondFunctions.PaymentFunction(subexpressionType, argSubexpressions);
				break;
			case 317:
				node = new BondFunctions.WeightedSumFunction(subexpressionType, argSubexpressions);
				break;
			case 183:
				node = new BondFunctions.ProductFunction(subexpressionType, argSubexpressions);
				break;
			case 56:
				node = new BondFunctions.PresentValueFunction(subexpressionType, argSubexpressions);
				break;
			case 216:
				node = new BondFunctions.SequenceFunction(subexpressionType, argSubexpressions);
				break;
			case 60:
				node = new BondFunctions.RateFunction(subexpressionType, argSubexpressions);
				break;
			case 354:
				node = new BondFunctions.RomanFunction(subexpressionType, argSubexpressions);
				break;
			case 8:
				node = new BondFunctions.RowFunction(subexpressionType, argSubexpressions);
				break;
			// These five opcodes build DeviationFunction with false as the last argument. The
			// opcodes 364 to 367 below build the same class with true.
			case 12:
			case 46:
			case 193:
			case 194:
			case 318:
				node = new BondFunctions.DeviationFunction(subexpressionType, argSubexpressions, opcode, false);
				break;
			case 325:
			case 326:
			case 327:
			case 328:
			case 331:
				node = new BondFunctions.OrderStatisticFunction(subexpressionType, argSubexpressions, opcode);
				break;
			// Same class as the earlier DeviationFunction case, but with the trailing flag set to
			// true.
			case 364:
			case 365:
			case 366:
			case 367:
				node = new BondFunctions.DeviationFunction(subexpressionType, argSubexpressions, opcode, true);
				break;
			case 120:
				node = new BondFunctions.SubstituteFunction(subexpressionType, argSubexpressions);
				break;
			case 344:
				// RangeNode is the only node in this switch built with ModelContext.
				node = new BondFunctions.RangeNode(ModelContext, subexpressionType, argSubexpressions);
				break;
			// Opcode 4 reaches this case from CreateOperationWithDate only when its argument count
			// is not 1. With one argument that method builds a ParenthesisNode instead.
			case 4:
				node = new BondFunctions.SumArgumentsFunction(subexpressionType, argSubexpressions);
				break;
			// Opcodes 345 and 346 share ConditionalAggregateFunction in separate cases; each
			// forwards its own opcode.
			case 345:
				node = new BondFunctions.ConditionalAggregateFunction(subexpressionType, argSubexpressions, opcode);
				break;
			case 228:
				node = new BondFunctions.SumProductFunction(subexpressionType, argSubexpressions);
				break;
			case 321:
				node = new BondFunctions.SumSquaresFunction(subexpressionType, argSubexpressions);
				break;
			case 197:
				node = new BondFunctions.ArithmeticFunction(subexpressionType, argSubexpressions);
				break;
			case 316:
				node = new BondFunctions.TTestFunction(subexpressionType, argSubexpressions);
				break;
			case 222:
				node = new BondFunctions.DepreciationFunction(subexpressionType, argSubexpressions);
				break;
			case 70:
				// The Date1904 flag is passed through along with the whole argument array.
				node = new BondFunctions.WeekdayFunction(subexpressionType, argSubexpressions, settings.Date1904);
				break;
			case 324:
				node = new BondFunctions.ZTestFunction(subexpressionType, argSubexpressions);
				break;
			// Unlisted opcodes keep their arguments and opcode in a NameErrorFunction.
			default:
				node = new BondFunctions.NameErrorFunction(subexpressionType, argSubexpressions, opcode);
				break;
		}

		return node;
	}

	/// <summary>
	/// arg0 and arg1 are passed by ref, so tryCalculateMultiplier can replace them before they are
	/// stored in the node. When it returns false, the plain CompareNode&lt;T&gt; gets the arguments
	/// as they stand after the call.
	/// </summary>
	internal BondFunctions.Argument CreateComparison<T>(BondFunctions.CalcKind.NodeKind subexpressionType, BondFunctions.Argument arg0, BondFunctions.Argument arg1, int firstArg) where T : BondFunctions.ICompareTest
	{
		bool isLeftUnary, isRightUnary;
		// A multiplier of 0 takes the branches that build a node without a multiplier.
		double multiplier = 0d;
		if (!tryCalculateMultiplier(ref arg0, ref arg1, firstArg, out isLeftUnary, out isRightUnary, ref multiplier))
			return new BondFunctions.CompareNode<T>(subexpressionType, arg0, arg1);

		// Four variants come from two tests. For example, isLeftUnary true with multiplier 0 gives
		// NegatedRightCompareNode, and isLeftUnary false with multiplier 2 gives OffsetCompareNode
		// carrying 2.
		if (isLeftUnary)
		{
			if (multiplier != 0d)
				return new BondFunctions.NegatedCompareNode<T>(subexpressionType, arg0, arg1, multiplier);
			return new BondFunctions.NegatedRightCompareNode<T>(subexpressionType, arg0, arg1);
		}
		// When the left side is not unary, a nonzero multiplier selects the offset form and zero
		// selects RightCompareNode.
		if (multiplier != 0d)
			return new BondFunctions.OffsetCompareNode<T>(subexpressionType, arg0, arg1, multiplier);
		return new BondFunctions.RightCompareNode<T>(subexpressionType, arg0, arg1);
	}

	/// <summary>
	/// Only isLeftUnary and the success of tryCalculateMultiplier choose the node here. The
	/// multiplier is passed to either scaled node even when it is 0.
	/// </summary>
	internal BondFunctions.Argument CreateDifference(BondFunctions.Argument arg0, BondFunctions.Argument arg1, int firstArg)
	{
		bool isLeftUnary, isRightUnary;
		double multiplier = 0d;
		if (tryCalculateMultiplier(ref arg0, ref arg1, firstArg, out isLeftUnary, out isRightUnary, ref multiplier))
		{
			// isLeftUnary false gives ScaledLeftProductNode and true gives ScaledRightProductNode,
			// each with the multiplier.
			if (!isLeftUnary)
				return new BondFunctions.ScaledLeftProductNode(arg0, arg1, multiplier);
			return new BondFunctions.ScaledRightProductNode(arg0, arg1, multiplier);
		}
		// When no multiplier could be derived, a ProductNode2 holds the two operands as they were
		// after the call.
		return new BondFunctions.ProductNode2(arg0, arg1);
	}

	/// <summary>
	/// A specialised node is possible only when the exponent is non-volatile and the base is not.
	/// In every other case the general PowerNode2 is built from the stack.
	/// </summary>
	internal BondFunctions.Argument CreatePower(BondFunctions.Argument arg0, BondFunctions.Argument arg1, int firstArg)
	{
		if (arg1.IsNonVolatile() && !arg0.IsNonVolatile())
		{
			// The calculation context is set up with by.ᜀ.ᜮ() before the constant exponent is read
			// through arg1.fql.
			var by = arg_IFormulaCalculationContext();
			by.ᜀ.ᜮ();
			double exponent = arg1.fql(ref by.ᜀ);
			// The read exponent is used only when by.ᜀ.hfn() is true afterwards; otherwise control
			// drops to the general path.
			if (by.ᜀ.hfn())
			{
				// Exponent 2 gives SquareNode, 3 gives CubeNode and 0.5 gives ExponentNode. Any
				// other value, such as 4 or 1, gives PowerByConstantNode holding that value.
				if (exponent >= 2d)
				{
					if (exponent == 2d)
						return new BondFunctions.SquareNode(arg0, arg1);
					if (exponent == 3d)
						return new BondFunctions.CubeNode(arg0, arg1);
				}
				else if (exponent == 0.5)
					return new BondFunctions.ExponentNode(arg0, arg1);
				return new BondFunctions.PowerByConstantNode(arg0, arg1, exponent);
			}
		}
		// The general node is built from NodeStack[firstArg] and NodeStack[firstArg + 1], not from
		// arg0 and arg1. Those two stack slots must therefore hold the base and the exponent.
		assert_invalid_num_args(firstArg, 2);
		return new BondFunctions.PowerNode2(NodeStack[firstArg], NodeStack[firstArg + 1]);
	}

	/// <summary>
	/// Three shapes exist: a null worksheet, a reference with both row and column relative, and any
	/// other mix. For each shape, kind 68 gets a value-node variant that takes no kind and every
	/// other kind gets the general node.
	/// </summary>
	internal BondFunctions.Argument CreateReference(BondFunctions.CalcKind.NodeKind subexpressionType, Worksheet worksheet, int row, bool rowRelative, int column, bool columnRelative, bool option)
	{
		if (worksheet == null)
		{
			// With no worksheet only the coordinates and relative flags are stored.
			if (subexpressionType != (BondFunctions.CalcKind.NodeKind)68)
				return new BondFunctions.NumericNode(subexpressionType, row, rowRelative, column, columnRelative);
			return new BondFunctions.NumericValueNode(row, rowRelative, column, columnRelative);
		}
		// The bool & evaluates both sides and is true only when row and column are both relative.
		// The cell node is then built without the two flags.
		if (rowRelative & columnRelative)
		{
			if (subexpressionType != (BondFunctions.CalcKind.NodeKind)68)
				return new BondFunctions.SheetCellNode(subexpressionType, worksheet, row, column, option);
			return new BondFunctions.SheetCellValueNode(worksheet, row, column, option);
		}
		// A mix of relative and absolute parts keeps both flags on the sheet reference node.
		if (subexpressionType != (BondFunctions.CalcKind.NodeKind)68)
			return new BondFunctions.SheetReferenceNode(subexpressionType, worksheet, row, rowRelative, column, columnRelative, option);
		return new BondFunctions.SheetReferenceValueNode(worksheet, row, rowRelative, column, columnRelative, option);
	}

	internal BondFunctions.Argument CreateSpecialReference(BondFunctions.CalcKind.NodeKind subexpressionType, BondFunctions.ReferenceToken token, int row, bool rowRelative, int column, bool columnRelative, bool option)
	{
		// Same split as CreateReference, with NodeKind.Value choosing the value variant of the
		// external reference node.
		if (subexpressionType != BondFunctions.CalcKind.NodeKind.Value)
			return new BondFunctions.ExternalReferenceNode(subexpressionType, token, row, rowRelative, column, columnRelative, option);
		return new BondFunctions.ExternalReferenceValueNode(token, row, rowRelative, column, columnRelative, option);
	}

	internal BondFunctions.Argument CreateCellReference(ref TagTable settings, GradientFillFormat formulaSettings)
	{
		// A nonzero settings.ᜇ() builds a constant node, as a Date1904Node when the formula
		// settings use 1904 dates. Zero returns the emptyReference field instead of a new node.
		if (settings.ᜇ() != 0)
		{
			if (!formulaSettings.Date1904)
				return new BondFunctions.ConstantNode(settings);
			return new BondFunctions.ConstantNode.Date1904Node(settings);
		}
		return emptyReference;
	}

	internal BondFunctions.Argument CreateAreaReference(ref FormulaTokenizer settings, GradientFillFormat formulaSettings)
	{
		// The test is reversed from CreateCellReference: a constant node is built when
		// settings.ᜇ() is false, and emptyReference is returned when it is true.
		if (!settings.ᜇ())
		{
			if (!formulaSettings.Date1904)
				return new BondFunctions.ConstantNode(ref settings);
			return new BondFunctions.ConstantNode.Date1904Node(ref settings);
		}
		return emptyReference;
	}

	/// <summary>
	/// Same multiplier test as CreateDifference, but here isLeftUnary true picks the Left node and
	/// false picks the Right node.
	/// </summary>
	internal BondFunctions.Argument CreateConcatenation(BondFunctions.Argument arg0, BondFunctions.Argument arg1, int firstArg)
	{
		bool isLeftUnary, isRightUnary;
		double multiplier = 0d;
		if (tryCalculateMultiplier(ref arg0, ref arg1, firstArg, out isLeftUnary, out isRightUnary, ref multiplier))
		{
			if (isLeftUnary)
				return new BondFunctions.ScaledLeftConcatenationNode(arg0, arg1, multiplier);
			return new BondFunctions.ScaledRightConcatenationNode(arg0, arg1, multiplier);
		}
		// When no multiplier applies, a plain ConcatenationNode holds both operands.
		return new BondFunctions.ConcatenationNode(arg0, arg1);
	}

	internal void RecalculateAll()
	{
		// Both flags are passed as false.
		Recalculate(false, false);
	}

	/// <summary>
	/// The formula text goes to ModelContext.idb.ᜅ before the tokenizer is built over source and
	/// that same idb object, so this order must be kept.
	/// </summary>
	internal BondFunctions.Argument SetFormula(ValueSource source, string formula, Worksheet worksheet, int row, int column, ResultKind geNode, SpreadsheetGear.ReferenceStyle referenceStyle, Worksheet nameCacheKey, ResultFactory.ResultFactoryMode nameToken, bool referenceStyleRC, bool precedence, bool r1c1, bool applyIntersection)
	{
		ModelContext.idb.ᜅ(formula);
		var settings = new FormulaTokenizer(source, ModelContext.idb);
		// ᜄ is called with '=' on the tokenizer before it is handed on.
		settings.ᜄ('=');

		// The tokenizer is passed by ref so the parse advances this local instance. r1c1 is used
		// only for the final implicit conversion.
		return SetFormulaFromReference(ref settings, worksheet, row, column,
			geNode, referenceStyle, nameCacheKey, nameToken, referenceStyleRC, precedence, r1c1, applyIntersection);
	}

	/// <summary>
	/// worksheet.eql is read before the try block, so worksheet must be non-null or the call fails
	/// before any cleanup is needed.
	/// </summary>
	internal BondFunctions.Argument SetFormulaFromReference(ref FormulaTokenizer sheetReference, Worksheet worksheet, int row, int column,
		ResultKind geNode, SpreadsheetGear.ReferenceStyle referenceStyle, Worksheet nameCacheKey, ResultFactory.ResultFactoryMode nameToken, bool referenceStyleRC, bool precedence, bool r1c1, bool applyIntersection)
	{
		enterDefinitionForLogging();
		// DisableNodeCache stays true for the whole parse and is reset on both the success path
		// and the exception path. ConsumeEvaluatingFlag and SetEvaluating read and write the same
		// flag.
		DisableNodeCache = true;

		// The context gets the worksheet's eql value before parsing, and that value is replaced
		// with null on every exit.
		var by = arg_IFormulaCalculationContext();
		by.ᜀ.ᜀ(worksheet.eql);

		try
		{
			// resultFactory.ᜀ parses the tokenizer into a node tree using this compiler, the
			// target cell and the reference-style options.
			BondFunctions.Argument get = resultFactory.ᜀ
				( this
				, ref sheetReference
				, worksheet
				, row
				, column
				, geNode
				, referenceStyle
				, nameCacheKey
				, nameToken
				, referenceStyleRC
				, precedence
				, applyIntersection
				);

			by.ᜀ.ᜀ((GradientFillFormat)null);
			// The flag is lowered before ApplyImplicitConversion runs, so that conversion runs
			// with the node cache enabled.
			DisableNodeCache = false;
			// A parsed node is finished with fqf on this compiler, then converted for the
			// requested result kind.
			if (get != null)
				return ApplyImplicitConversion(get.fqf(this), geNode, r1c1);

			// A null parse result clears the change tracker before null is returned to the caller.
			ResetChangeTracker();
			return null;
		}
		catch (System.Exception err)
		{
			by.ᜀ.ᜀ((GradientFillFormat)null);
			// The exception path repeats the success cleanup and also resets the change tracker
			// before rethrowing.
			DisableNodeCache = false;
			ResetChangeTracker();
			throw err;
		}
	}

	/// <summary>
	/// Read-and-clear: returns the value DisableNodeCache had and always leaves it false.
	/// </summary>
	internal bool ConsumeEvaluatingFlag()
	{
		bool value = DisableNodeCache;
		DisableNodeCache = false;
		return value;
	}

	internal void SetEvaluating(bool value)
	{
		// Sets the flag directly with no read, unlike ConsumeEvaluatingFlag.
		DisableNodeCache = value;
	}

	internal void ResetChangeTracker()
	{
		// Called from SetFormulaFromReference when parsing yields null or throws.
		changeTracker.ᜁ();
	}

	internal void RemoveFunction(SpreadsheetGear.CustomFunctions.Function function)
	{
		// The object casts force a reference comparison, so any overloaded equality on Function is
		// bypassed. The default function is cleared rather than looked up by name.
		if ((object)function != (object)defaultFunction)
		{
			// Non-default functions are removed from functionsByName under their Name.
			functionsByName.Remove(function.Name);
		}
		else
			defaultFunction = null;

		// MarkFunctionsChanged and RefreshTree run only when ModelContext.ᜰ() is nonzero.
		if (ModelContext.ᜰ() != 0)
		{
			MarkFunctionsChanged();
			RefreshTree();
		}
	}

	internal void RemoveDependentCell(BondFunctions.Argument owner)
	{
		// Removes the owner from NodeCache, the collection that NotifyAllDependents walks.
		NodeCache.Remove(owner);
	}

	internal void RemoveNameDependent(BondFunctions.NameNode formulaCell)
	{
		// Removes the name node from NameCache.
		NameCache.Remove(formulaCell);
	}

	internal void ClearCaches(GradientFillFormat workbook)
	{
		// The same workbook settings go to each of the five collections, pending, recalc, then
		// Primary, Secondary and Tertiary.
		pendingCells.ᜀ(workbook);
		recalcCells.ᜀ(workbook);
		Primary.ᜀ(workbook);
		Secondary.ᜀ(workbook);
		Tertiary.ᜀ(workbook);
	}

	internal void NotifyDependentCell(BondFunctions.Argument owner)
	{
		// Only owners that are PrefixNode instances get their cache reset; other node types are
		// ignored.
		BondFunctions.PrefixNode maybe_name = owner as BondFunctions.PrefixNode;
		if (maybe_name != null)
			maybe_name.ResetCache();
	}

	internal void NotifyAllDependents()
	{
		// Each NodeCache entry is passed to NotifyDependentCell in no set order.
		NodeCache.ForEachUnordered(this.NotifyDependentCell);
	}

	internal void CalculateDirtyCells()
	{
		// Guarded by isRecalculated, so once a pass finishes, later calls do nothing until the
		// flag is false again.
		if (!isRecalculated)
		{
			// ds is indexed by entry number. Each entry's ᜋ() gives the next index in its chain,
			// and 0 ends the chain, so slot 0 is never visited as an entry.
			Row.CellEntry[] ds = ModelContext.ifv();
			// Walks the pending chain. For example, if pendingCells.ᜇ() is 7, ds[7].ᜋ() is 3 and
			// ds[3].ᜋ() is 0, then ᜆ() runs on entries 7 and 3 only.
			int i = pendingCells.ᜇ();
			while (i != 0)
			{
				ds[i].ᜆ();
				i = ds[i].ᜋ();
			}

			// recalcCells.ᜁ(false) runs before its chain head is read, then the same walk is made
			// over that chain.
			recalcCells.ᜁ(false);
			int j = recalcCells.ᜇ();
			while (j != 0)
			{
				ds[j].ᜆ();
				j = ds[j].ᜋ();
			}
			// recalcCells.ᜯ() is called only after every entry in its chain has been processed,
			// and then the pass is marked done.
			recalcCells.ᜯ();
			isRecalculated = true;
		}
	}

	internal void MergePendingCells()
	{
		// pendingCells is passed into recalcCells.ᜀ.
		recalcCells.ᜀ(pendingCells);
	}

	internal override void MarkDirty()
	{
		// Runs the base marking first, then Tertiary.ᜯ(), then invalidates dependents, in that
		// order.
		base.MarkDirty();
		Tertiary.ᜯ();
		InvalidateDependents();
	}

	internal void MarkRecalcRequested()
	{
		// Sets IsSimpleFormula to true.
		IsSimpleFormula = true;
	}

	internal void MarkFunctionsChanged()
	{
		// Sets IsLocked to true; RemoveFunction calls this before RefreshTree.
		IsLocked = true;
	}

	internal void WriteFormulaToken(ref CalcContext context, Row.PendingReference definitionName, BondFunctions.Argument formula, SpreadsheetGear.ReferenceStyle referenceStyle, ref TagTable textBuffer)
	{
		// The definition is given to the context before writing, and context.ᜯ() runs after the
		// formula has written its text into textBuffer.
		context.ᜃ(definitionName);
		context.hej = referenceStyle;
		// The formula writes its text through ឳ, with the reference style set just above and null
		// as the second argument.
		formula.ឳ(ref context, null, ref textBuffer);
		context.ᜯ();
	}

	internal void WriteRangeToken(ref CalcContext context, Worksheet sheet, int column, int row, BondFunctions.Argument formula, SpreadsheetGear.ReferenceStyle referenceStyle, ref TagTable textBuffer)
	{
		// The same column is passed to both ᜂ and ᜄ, and the same row to both ᜁ and ᜃ, before the
		// formula writes its text.
		context.ᜀ(sheet);
		context.ᜂ(column);
		context.ᜄ(column);
		context.ᜁ(row);
		context.ᜃ(row);
		context.hej = referenceStyle;
		formula.ឳ(ref context, null, ref textBuffer);
		// The sheet is reset to null after writing. This path makes no ᜯ call, unlike
		// WriteFormulaToken.
		context.ᜀ((Worksheet)null);
	}

	internal void GetDependencies(Row.PendingReference definitionName, bool level0NonBinaryAllowed, out BondFunctions.CalcKind.ResultWriter vType, out BondFunctions.CalcKind.ResultWriter vRef)
	{
		// The definition is set on the context before the walk, and by.ᜀ.ᜯ() runs only after both
		// outputs have been assigned.
		var by = arg_IFormulaCalculationContext();
		by.ᜀ.ᜃ(definitionName);
		// The formula tree comes from definitionName.gta(). Unions are not allowed and the
		// non-root bounds are used.
		ConfigureDependencyState(definitionName.gta(), false, level0NonBinaryAllowed, false, out vType, out vRef);
		by.ᜀ.ᜯ();
	}

	internal void GetDependenciesAt(int sheetIndex, int token, BondFunctions.Argument formulaZV, bool level0UnionAllowed, bool level0NonBinaryAllowed, out BondFunctions.CalcKind.ResultWriter vType, out BondFunctions.CalcKind.ResultWriter vRef)
	{
		// The sheet index goes to ᜄ and the token to ᜃ before the walk. Nothing is reset
		// afterwards.
		var by = arg_IFormulaCalculationContext();
		by.ᜀ.ᜄ(sheetIndex);
		by.ᜀ.ᜃ(token);
		ConfigureDependencyState(formulaZV, level0UnionAllowed, level0NonBinaryAllowed, false, out vType, out vRef);
	}

	internal void GetDependenciesOf(BondFunctions.Argument formulaZV, bool level0UnionAllowed, bool level0NonBinaryAllowed, out BondFunctions.CalcKind.ResultWriter vType, out BondFunctions.CalcKind.ResultWriter vRef)
	{
		// Both context positions are zeroed, and the walk runs with isRootLevel true.
		var by = arg_IFormulaCalculationContext();
		by.ᜀ.ᜃ(0);
		by.ᜀ.ᜄ(0);
		ConfigureDependencyState(formulaZV, level0UnionAllowed, level0NonBinaryAllowed, true, out vType, out vRef);
	}

	/// <summary>
	/// All three dependency entry points end here. The state must be fully set before fza walks the
	/// tree, because the walk fills in the hep and hdx objects that are then returned.
	/// </summary>
	private void ConfigureDependencyState(BondFunctions.Argument formulaZV, bool level0UnionAllowed, bool level0NonBinaryAllowed, bool isRootLevel, out BondFunctions.CalcKind.ResultWriter vType, out BondFunctions.CalcKind.ResultWriter vRef)
	{
		var by = arg_IFormulaCalculationContext();
		by.ᜀ.heq = level0NonBinaryAllowed;
		by.ᜀ.hep.ᜀ(level0UnionAllowed);
		// Non-root walks get bounds 1048575 and 16383 in fxb and fxc. Root-level walks get 65535
		// and 255.
		if (!isRootLevel)
		{
			by.ᜀ.hep.fxb = 1048575;
			by.ᜀ.hep.fxc = 16383;
		}
		else
		{
			by.ᜀ.hep.fxb = 65535;
			by.ᜀ.hep.fxc = 255;
		}
		by.ᜀ.hdx.ᜀ(false);
		by.ᜀ.hek.ᜅ(0);
		// An array-result formula also gets hep set to kind 25 with ᜁ(1) and ᜄ(2) before the walk.
		if (formulaZV.IsArrayResult())
		{
			by.ᜀ.hep.ᜀ((BondFunctions.CalcKind.NodeKind)25);
			by.ᜀ.hep.ᜁ(1);
			by.ᜀ.hep.ᜄ(2);
		}
		// The walk runs on the shared context passed by ref, after which hep and hdx are handed
		// out as vType and vRef.
		formulaZV.fza(ref by.ᜀ);
		vType = by.ᜀ.hep;
		vRef = by.ᜀ.hdx;
	}
}
