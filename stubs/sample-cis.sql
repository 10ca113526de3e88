-- Sample data for the customer system (schema cis): accounts, payments, billing history, settings, fees.
INSERT INTO cis.CUSTACCOUNT (C_CUSTOMER, C_ACCOUNT, C_ACCOUNTTYPE, C_NAME) VALUES
  ('100001', '01', 'RE', 'John Smith'),
  ('100002', '01', 'CO', 'Acme Hardware'),
  ('100003', '02', 'RE', 'Mary Jones'),
  ('100004', '01', 'RE', 'Peter Brown');

INSERT INTO cis.UTL045 (C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, Y_AMOUNT, T_DATE, C_EXTSOURCE, C_EXTREFERENCE, I_TRANSACTIONID) VALUES
  ('100001', '01', 'PAY', -75.00, '2026-10-05 10:12:00', 'CSI', 'CSI-5001', 1),
  ('100001', '01', 'PAY', -82.40, '2026-11-04 09:30:00', 'FIS', 'FIS-7001', 2),
  ('100002', '01', 'PAY', -410.00, '2026-11-10 14:05:00', 'PFP', 'PFP-3001', 3),
  ('100003', '02', 'DEP', -150.00, '2026-11-20 16:45:00', 'CS', 'CS-9001', 4);

INSERT INTO cis.BIF956 (C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, C_DESCRIPTION, Y_AMOUNT, D_DATE) VALUES
  ('100001', '01', 'BIL', 'Monthly bill', 75.00, '2026-09-20'),
  ('100001', '01', 'PAY', 'Payment - thank you', -75.00, '2026-10-05'),
  ('100001', '01', 'BIL', 'Monthly bill', 82.40, '2026-10-20'),
  ('100001', '01', 'PAY', 'Payment - thank you', -82.40, '2026-11-04'),
  ('100001', '01', 'ADJ', 'Meter adjustment credit', -5.00, '2026-11-12'),
  ('100002', '01', 'BIL', 'Monthly bill', 410.00, '2026-10-25'),
  ('100002', '01', 'PAY', 'Payment - thank you', -410.00, '2026-11-10'),
  ('100003', '02', 'DEP', 'Deposit', -150.00, '2026-11-20');

INSERT INTO cis.SYS001 (I_SYS001PK, C_COMPANY, C_STATE) VALUES (1, 'Sample Utility', 'TX');

INSERT INTO cis.CCFEE (C_ORIGIN, Y_FEE, C_TRANSCODE) VALUES
  ('LNK', 2.95, 'CCF'),
  ('IVR', 3.50, 'CCF'),
  ('CSR', 1.50, 'CCF');
